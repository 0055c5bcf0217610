// Stand-in for the host framework: the host's message window. Submitted messages are kept in a
// list and written to Trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace torneTec.Visualization.Instruments.Messages
{
    /// <summary>A message for the host's message window.</summary>
    public abstract class MessageBase
    {
        protected MessageBase(string text)
        {
            Text = text;
            Time = DateTime.Now;
        }

        public string Text { get; }

        public DateTime Time { get; }

        public override string ToString() => Text;
    }

    /// <summary>A connection of an imported connection set could not be made.</summary>
    public class WarningConnectionImportFailed : MessageBase
    {
        public WarningConnectionImportFailed(string instrumentName, string path)
            : base($"Warning: instrument '{instrumentName}': the variable '{path}' could not be connected on import.")
        {
            InstrumentName = instrumentName;
            Path = path;
        }

        public string InstrumentName { get; }

        public string Path { get; }
    }

    /// <summary>An imported connection set does not fit the instrument.</summary>
    public class WarningConnectionImportWrongParameters : MessageBase
    {
        public WarningConnectionImportWrongParameters(string text)
            : base("Warning: " + text)
        {
        }
    }

    public sealed class MessageHandler
    {
        private readonly List<MessageBase> messages = new List<MessageBase>();

        private MessageHandler()
        {
        }

        public static MessageHandler Instance { get; } = new MessageHandler();

        /// <summary>The messages submitted so far, oldest first.</summary>
        public IReadOnlyList<MessageBase> Messages
        {
            get
            {
                lock (messages)
                {
                    return messages.ToArray();
                }
            }
        }

        public event EventHandler<MessageBase> MessageSubmitted;

        public void SubmitMessage(MessageBase message)
        {
            if (message == null)
            {
                return;
            }
            lock (messages)
            {
                messages.Add(message);
            }
            Trace.WriteLine(message.Text, "Messages");
            MessageSubmitted?.Invoke(this, message);
        }

        public void Clear()
        {
            lock (messages)
            {
                messages.Clear();
            }
        }
    }
}
