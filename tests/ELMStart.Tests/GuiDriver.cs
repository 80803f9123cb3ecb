using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELMStart.ELM;

namespace ELMStart.Tests
{
    /// <summary>
    /// Drives the program's windows from the test: the main window is started through
    /// Program.Main as the payroll program starts it, and modal windows (dialogs, message boxes)
    /// are answered from a timer while their own message loop runs.
    /// </summary>
    internal static class GuiDriver
    {
        private static readonly List<Timer> answers = new List<Timer>();
        private static Exception answerError;

        /// <summary>
        /// Starts `ELMStart.exe -AppLang=D -AppVersion=1 -Year=2024 -WithGui=1
        /// -FileNameHourLessons=hours.txt` on the sample data, runs the steps on the UI thread once
        /// the main window is idle, then closes it as the user does. Returns the exit code.
        /// </summary>
        public static int Run(Action<ELMDir> steps, bool reset = true)
        {
            return Run(steps, reset, "-AppLang=D", "-AppVersion=1", "-Year=2024", "-WithGui=1", "-FileNameHourLessons=hours.txt");
        }

        /// <summary>As Run, with the given command line.</summary>
        public static int Run(Action<ELMDir> steps, bool reset, params string[] args)
        {
            answerError = null;
            if (reset)
            {
                SampleProgram.Reset();
            }
            Exception error = null;
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Message boxes of the window's constructor run before the window is there.
                if (Program.ELMMain.GUI == null)
                {
                    return;
                }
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
            int code = SampleProgram.Main(args);
            Application.Idle -= idle;
            // Windows that never came are not answered in a later run.
            answers.ForEach(timer => timer.Dispose());
            answers.Clear();
            error = answerError ?? error;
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
                    answers.Remove(timer);
                    try
                    {
                        answer(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed answer closes its window, so the test ends instead of waiting.
                        answerError = answerError ?? ex;
                        form.Close();
                    }
                }
            };
            answers.Add(timer);
            timer.Start();
        }

        /// <summary>
        /// Answers the next SaveFileDialog (under Mono a CommonDialog+DialogForm) with the path,
        /// as a user types it and presses Save; further paths answer the dialogs that follow.
        /// </summary>
        public static void AnswerSaveFileDialog(string path, params string[] next)
        {
            Answer("DialogForm", form =>
            {
                if (next.Length > 0)
                {
                    AnswerSaveFileDialog(next[0], next.Skip(1).ToArray());
                }
                object dialog = Field<object>(form, "owner");
                Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Field<Button>(dialog, "openSaveButton").PerformClick();
            });
        }

        /// <summary>Clicks a cell of the grid as the user does: the grid raises CellClick.</summary>
        public static void ClickCell(DataGridView grid, string column, int row)
        {
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns[column].Index, row) });
        }

        /// <summary>A private field of a window (its controls and buttons), searched up its base types.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Stands in for the browser that Process.Start(url) opens. Mono on Linux opens none: it
        /// starts a program of the URL's name when PATH has one, so an executable of that name in
        /// a folder put first in PATH takes the call. Returns whether it was started (waiting a
        /// few seconds for it).
        /// </summary>
        public static Func<bool> ExpectBrowser(string url)
        {
            string folder = Path.Combine(Path.GetTempPath(), "elm-browser");
            string program = Path.Combine(folder, url);
            Directory.CreateDirectory(Path.GetDirectoryName(program));
            File.WriteAllText(program, "#!/bin/sh\ntouch \"$0.opened\"\n");
            Process.Start("chmod", $"+x \"{program}\"").WaitForExit();
            File.Delete(program + ".opened");
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(folder + ":"))
            {
                Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            }
            return () => System.Threading.SpinWait.SpinUntil(() => File.Exists(program + ".opened"), 5000);
        }

        /// <summary>
        /// Starts the program as Run does, answers No when it asks to install the certificates
        /// (it asks while they are not installed) and checks the exit code.
        /// </summary>
        public static void Start(Action<ELMDir> steps, bool reset = true, string[] args = null)
        {
            if (reset)
            {
                SampleProgram.Reset();
            }
            Program.ELMMain = new ElmMain(null);
            if (!new CertificatesHandler().CheckCertificateInstallation())
            {
                AnswerMessageBox(DialogResult.No);
            }
            Xunit.Assert.Equal(0, args == null ? Run(steps, false) : Run(steps, false, args));
        }

        public static TreeView Tree(ELMDir dir) => Field<TreeView>(dir, "messagesTree");

        public static void Click(Form form, string button) => Field<RibbonButton>(form, button).PerformClick();

        /// <summary>Closes the next message box with OK and keeps its text.</summary>
        public static void AnswerMessageBox(List<string> texts)
        {
            Answer("MessageBoxForm", form =>
            {
                texts.Add(Field<string>(form, "msgbox_text"));
                form.Close();
            });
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
