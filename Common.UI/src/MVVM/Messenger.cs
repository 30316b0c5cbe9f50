/*
 * Routes messages to listeners through one lazily created instance behind static methods. Each
 * message maps to a ConditionalHashSet of listeners, so registering does not keep a listener
 * alive. Send walks the live listeners in turn and stops at the first non-null reply, returning
 * it; with no listeners or no reply it returns null.
 */
using System.Collections.Generic;

namespace Common.UI.MVVM
{
    public class Messenger
    {
        private static Messenger _instance;

        private static Messenger Instance
        {
            get { return _instance ?? (_instance = new Messenger()); }
        }

        private readonly Dictionary<Message, ConditionalHashSet<object>> _listeners;

        private Messenger()
        {
            _listeners = new Dictionary<Message, ConditionalHashSet<object>>();
        }

        private void _Register(IListener listener, Message message)
        {
            if (!_listeners.ContainsKey(message))
            {
                _listeners.Add(message, new ConditionalHashSet<object>());
            }

            // The check keeps ConditionalWeakTable.Add from throwing when the same listener
            // registers twice for one message.
            if (!_listeners[message].Contains(listener))
            {
                _listeners[message].Add(listener);
            }
        }

        private void _Unregister(IListener listener, Message message)
        {
            if (!_listeners.ContainsKey(message))
                return;

            _listeners[message].Remove(listener);
        }

        /// <summary>
        /// Only prunes dead weak references inside each set; message keys stay even when their sets
        /// become empty.
        /// </summary>
        private void _Clean()
        {
            foreach (var messageBin in _listeners)
            {
                messageBin.Value.Clean();
            }
        }

        private object _Send(Message message, object param)
        {
            if (!_listeners.ContainsKey(message))
                return null;

            // GetAllValues returns a fresh list, so a listener may register or unregister during
            // this loop without breaking it.
            foreach (IListener listener in _listeners[message].GetAllValues())
            {
                if (listener != null)
                {
                    var result = listener.ReceiveMessage(message, param);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }


        public static void Register(IListener listener, Message message)
        {
            Instance._Register(listener, message);
        }

        public static void Unregister(IListener listener, Message message)
        {
            Instance._Unregister(listener, message);
        }

        public static object Send(Message message, object param)
        {
            return Instance._Send(message, param);
        }

        public static void Clean()
        {
            Instance._Clean();
        }
    }
}
