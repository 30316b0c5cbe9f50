/*
 * Shared message instances for edit events; senders and listeners must use these same objects to
 * match.
 */
namespace Common.UI.MVVM
{
    public static class Messages
    {
        public static readonly Message AfterCancelEdit = new Message("AfterCancelEdit");
        public static readonly Message AfterBeginEdit = new Message("AfterBeginEdit");
        public static readonly Message AfterEndEdit = new Message("AfterEndEdit");
    }
}
