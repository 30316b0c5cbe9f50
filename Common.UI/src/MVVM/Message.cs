/*
 * Names a message kind; it has no equality override, so two messages match only if they are the
 * same instance.
 */
using System.Diagnostics;

namespace Common.UI.MVVM
{
    [DebuggerDisplay("MVVM Message - \"{Name}\"")]
    public class Message
    {
        private readonly string _name;

        public string Name
        {
            get { return _name; }
        }

        public Message(string name)
        {
            _name = name;
        }
    }
}
