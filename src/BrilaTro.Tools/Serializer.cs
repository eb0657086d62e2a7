/*
 * Writes an object of type T to an XML file with XmlSerializer and reads it back. Any failure
 * comes out as a ToolsException, and the stream is closed in finally on both paths.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace BrilaTro.Tools
{
    public class Serializer<T>
    {
        public void SerializeToXml(string filename, T data)
        {
            FileStream fs = null;
            try 
            {
                FileInfo fi = new FileInfo(filename);
                // Creates the target file's folder first, so a path into folders that do not exist
                // yet still works.
                Directory.CreateDirectory(fi.Directory.FullName);
                // FileMode.Create overwrites an existing file from the start.
                fs = new FileStream(filename, FileMode.Create);
                var ser = new XmlSerializer(typeof(T));
                ser.Serialize(fs, data);
            } 
            catch (Exception ex) 
            {
                // The original exception is kept as the inner exception.
                throw new ToolsException("failure serializing" + typeof(T), ex);
            }
            finally 
            {
                if (fs!=null) fs.Close();
            }
        }

        public T DeserializeFromXml(string filename)
        {
            TextReader textReader = null;
            try
            {
                var deserializer = new XmlSerializer(typeof(T));
                textReader = new StreamReader(filename);
                var data = (T)deserializer.Deserialize(textReader);
                return data;
            } 
            catch (Exception) 
            {
                // This message names the type and the file, but the cause is not attached as an
                // inner exception.
                throw new ToolsException("Failure deserializing:" 
                    + typeof(T) + "(" + filename + ")"
                );
            }
            finally 
            {
                if (textReader!=null) textReader.Close();
            }
        }
    }
}
