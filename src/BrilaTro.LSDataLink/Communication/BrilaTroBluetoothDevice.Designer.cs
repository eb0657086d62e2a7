namespace BrilaTro.LSDataLink.Communication
{
    partial class BrilaTroBluetoothDevice
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        private void InitializeComponent()
        {
            this.backgroundWorkerConnect = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerLSGetMData = new System.ComponentModel.BackgroundWorker();
            // 
            // backgroundWorkerConnect
            // 
            this.backgroundWorkerConnect.WorkerSupportsCancellation = true;
            this.backgroundWorkerConnect.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerConnect_DoWork);
            this.backgroundWorkerConnect.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerConnect_RunWorkerCompleted);
            // 
            // backgroundWorkerLSGetMData
            // 
            this.backgroundWorkerLSGetMData.WorkerSupportsCancellation = true;
            this.backgroundWorkerLSGetMData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerLSGetMData_DoWork);
            this.backgroundWorkerLSGetMData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerLSGetMData_RunWorkerCompleted);

        }

        #endregion

        private System.ComponentModel.BackgroundWorker backgroundWorkerConnect;
        private System.ComponentModel.BackgroundWorker backgroundWorkerLSGetMData;
    }
}
