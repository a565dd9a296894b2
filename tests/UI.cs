using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives the forms on the test's thread: pumps their messages, reaches their private parts
    /// and answers the modal dialogs they open.
    /// </summary>
    public static class UI
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static bool Pump(Func<bool> until, int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!until())
            {
                if (watch.ElapsedMilliseconds > ms)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Stops the error icons' blink timers before disposing the control: in Mono such a timer
        /// outlives a disposed form and throws from every later message loop.
        /// </summary>
        public static void Dispose(Control c)
        {
            ClearErrors(c);
            if (c is Form)
                ((Form)c).Close();
            c.Dispose();
        }

        public static void ClearErrors(Control c)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Any))
                    if (f.FieldType == typeof(ErrorProvider) && f.GetValue(c) != null)
                        foreach (object error in Get<System.Collections.Hashtable>(f.GetValue(c), "controls").Values)
                            if (Get<Timer>(error, "timer") != null)
                                Get<Timer>(error, "timer").Stop();
            foreach (Control child in c.Controls)
                ClearErrors(child);
        }

        public static void Pump(int ms)
        {
            Pump(() => false, ms);
        }

        public static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null)
                    return (T)f.GetValue(o);
                PropertyInfo p = t.GetProperty(name, Any);
                if (p != null)
                    return (T)p.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        public static void Set(object o, string name, object value)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null)
                {
                    f.SetValue(o, value);
                    return;
                }
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// Calls a handler such as bStart_Click(sender, e).
        /// </summary>
        public static void Call(object o, string method, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Any))
                    if (m.Name == method && m.GetParameters().Length == (args.Length == 0 ? 2 : args.Length))
                    {
                        m.Invoke(o, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args);
                        return;
                    }
            throw new MissingMethodException(o.GetType().Name, method);
        }

        /// <summary>
        /// Once a form whose type is named typeName is open, runs answer on it (from a timer, so
        /// this works while a modal dialog holds the thread).
        /// </summary>
        public static void WhenShown(string typeName, Action<Form> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == typeName && f.Visible)
                    {
                        timer.Dispose();
                        answer(f);
                        return;
                    }
            };
            timer.Start();
        }

        /// <summary>
        /// Answers the next message box with its Yes (or OK) button.
        /// </summary>
        public static void AnswerYes()
        {
            WhenShown("MessageBoxForm", f => f.DialogResult = DialogResult.Yes);
        }
    }
}
