using System.Collections.Generic;
using Swift.Lib;

namespace Swift
{
    /// <summary>
    /// Executors by message id: server pushes reach the ones registered for their id, and
    /// GameSession calls the ones registered for a request id once that request has succeeded.
    /// </summary>
    public static class MessageDispatcher
    {
        public delegate void MessageExecutor(ushort msgId, Dbase args);

        private static readonly Dictionary<ushort, List<MessageExecutor>> executors = new Dictionary<ushort, List<MessageExecutor>>();

        public static void RegisterCallback(ushort id, MessageExecutor executor)
        {
            List<MessageExecutor> lst;
            if (!executors.TryGetValue(id, out lst))
                executors[id] = lst = new List<MessageExecutor>();
            lst.Add(executor);
        }

        public static void UnregisterCallback(ushort id, MessageExecutor executor)
        {
            List<MessageExecutor> lst;
            if (executors.TryGetValue(id, out lst))
                lst.Remove(executor);
        }

        public static void CallHook(ushort id, Dbase args = null)
        {
            List<MessageExecutor> lst;
            if (!executors.TryGetValue(id, out lst))
                return;
            foreach (var executor in lst.ToArray())
                executor(id, args);
        }
    }
}
