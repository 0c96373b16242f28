// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices Guide (removed in MonoGame): the phone's
// message boxes and on-screen keyboard, shown on the console. A dialog prints its title, text and
// choices, reads one line from standard input (Console.In) on a background thread and then calls
// back; with nothing left to read it completes as cancelled (End... returns null).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Warning,
        Alert
    }

    public static class Guide
    {
        private static int _isVisible;

        // This copy of the game is not paid for; only a test may say otherwise.
        public static bool IsTrialMode { get; internal set; } = true;

        public static bool IsVisible { get { return _isVisible != 0; } }

        /// <summary>
        /// This stub accepts any number of buttons, while XNA on Windows Phone allows at most two
        /// and throws beyond that.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            List<string> choices = new List<string>(buttons);
            StringBuilder prompt = new StringBuilder();
            prompt.AppendLine("[" + icon + "] " + title);
            prompt.AppendLine(text);
            for (int i = 0; i < choices.Count; i++)
                prompt.AppendLine("  " + (i + 1) + ") " + choices[i] + (i == focusButton ? " *" : ""));
            prompt.Append("Choose by number or name (empty line: cancel): ");

            return show(prompt.ToString(), callback, state, line =>
            {
                string answer = line.Trim();
                int number;
                if (int.TryParse(answer, out number) && number >= 1 && number <= choices.Count)
                    return (int?)(number - 1);
                int index = choices.FindIndex(c => string.Equals(c, answer, StringComparison.OrdinalIgnoreCase));
                return index >= 0 ? (int?)index : null;
            });
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideAsyncResult)result).WaitForAnswer();
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            string prompt = title + "\n" + description + "\nType the text (empty line: \"" + defaultText + "\"): ";

            // An empty line gives defaultText, so unlike XNA's keyboard this stub never returns an
            // empty string; when input has ended, the answer is null, as on cancel.
            return show(prompt, callback, state, line => line.Length == 0 ? defaultText : line);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GuideAsyncResult)result).WaitForAnswer();
        }

        private static IAsyncResult show(string prompt, AsyncCallback callback, object state, Func<string, object> answer)
        {
            // A second dialog while one is showing throws InvalidOperationException here, while
            // XNA's Guide throws GuideAlreadyVisibleException.
            if (Interlocked.Exchange(ref _isVisible, 1) != 0)
                throw new InvalidOperationException("The Guide is already showing a dialog.");

            Console.Write(prompt);
            GuideAsyncResult result = new GuideAsyncResult(state);
            Thread reader = new Thread(() =>
            {
                string line = Console.In.ReadLine();
                result.Complete(line == null ? null : answer(line));
                Interlocked.Exchange(ref _isVisible, 0);
                if (callback != null)
                    callback(result);
            });
            reader.IsBackground = true;
            reader.Name = "Guide dialog";
            reader.Start();
            return result;
        }

        private class GuideAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent _done = new ManualResetEvent(false);
            private object _answer;

            public GuideAsyncResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return _done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; private set; }

            public void Complete(object answer)
            {
                _answer = answer;
                IsCompleted = true;
                _done.Set();
            }

            public object WaitForAnswer()
            {
                _done.WaitOne();
                return _answer;
            }
        }
    }
}
