/*
 * Extension helpers for WinForms controls: one walks the parent chain to detect a designer-hosted
 * control, one colours a target control green or red from a boolean, and one runs a parameterless
 * delegate on the control's UI thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BrilaTro.Tools
{
    public static class ControlExtension
    {
        public static bool IsDesignerHosted(this Control control)
        {
            Control ctl = control;

            // Checks the control itself and then each ancestor in turn, so a child placed inside a
            // form that is open in the designer also reports true.
            while (ctl != null)
            {
                if (ctl.Site != null && ctl.Site.DesignMode)
                {
                    return true;
                }

                ctl = ctl.Parent;
            }

            return false;
        }

        public static void ShowBooleanResult(this Control control, Control targetControl, bool result)
        {
            Color color = Color.Green;
            if (!result)
            {
                color = Color.Red;
            }
            targetControl.BackColor = color;
        }

        public static void InvokeIfRequired(this Control control, System.Delegate method)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(method);
            }
            else
            {
                // No arguments are passed in either branch, so the delegate must take none.
                method.DynamicInvoke();
            }
        }
    }
}
