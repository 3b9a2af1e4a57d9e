/*
 * Carries one Message, fixed at construction and exposed only through a read-only property.
 */
using Ixvedor.Library;

namespace Ixvedor.Performance
{
#region CollectorErrorArgs Class
    public class CollectorErrorArgs
    {
        private Message msg;

        /// <summary>
        /// The message is stored as given, with no null check.
        /// </summary>
        public CollectorErrorArgs(Message msg)
        {
            this.msg = msg;
        }

        public Message Message
        {
            get { return msg; }
        }
    }
#endregion
}
