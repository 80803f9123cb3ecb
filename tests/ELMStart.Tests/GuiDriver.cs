using System;
using System.Linq;
using System.Windows.Forms;

namespace ELMStart.Tests
{
    /// <summary>
    /// Drives the program's windows from the test: the main window is started through
    /// Program.Main as the payroll program starts it, and modal windows (dialogs, message boxes)
    /// are answered from a timer while their own message loop runs.
    /// </summary>
    internal static class GuiDriver
    {
        /// <summary>
        /// Starts `ELMStart.exe -AppLang=D -AppVersion=1 -Year=2024 -WithGui=1
        /// -FileNameHourLessons=hours.txt` on the sample data, runs the steps on the UI thread once
        /// the main window is idle, then closes it as the user does. Returns the exit code.
        /// </summary>
        public static int Run(Action<ELMDir> steps, bool reset = true)
        {
            if (reset)
            {
                SampleProgram.Reset();
            }
            Exception error = null;
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                try
                {
                    steps(Program.ELMMain.GUI);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Program.ELMMain.GUI.Close();
            };
            Application.Idle += idle;
            int code = SampleProgram.Main("-AppLang=D", "-AppVersion=1", "-Year=2024", "-WithGui=1", "-FileNameHourLessons=hours.txt");
            Application.Idle -= idle;
            if (error != null)
            {
                throw new Exception("GUI step failed", error);
            }
            return code;
        }

        /// <summary>
        /// Answers the next window of the given type (a dialog, or for message boxes the Mono
        /// MessageBoxForm, matched by its type name) with `answer`, once it is shown. Calls stack:
        /// each one answers one window.
        /// </summary>
        public static void Answer(string formTypeName, Action<Form> answer)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == formTypeName && f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    answer(form);
                }
            };
            timer.Start();
        }

        /// <summary>Closes the next message box with the given result.</summary>
        public static void AnswerMessageBox(DialogResult result)
        {
            Answer("MessageBoxForm", form =>
            {
                form.DialogResult = result;
                form.Close();
            });
        }
    }
}
