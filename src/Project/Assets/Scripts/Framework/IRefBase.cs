/*
 * Keeps an integer reference count, with virtual hooks that run after each increment and after
 * each decrement that leaves the count at zero or above.
 */
namespace ZaldaDor
{
    using ZaldaDor.Framework;

    public class IRefBase
    {
        private int m_ref;
        public IRefBase()
        {
            this.m_ref = 0;
        }

        public int AddRef()
        {
             int num = this.m_ref += 1;
            this.OnAddRef();
            return  num;
        }

        public int GetRefVal()
        {
            return  this.m_ref;
        }

        protected virtual void OnAddRef()
        {
        }

        protected virtual void OnRelease()
        {
        }

        public int Release()
        {
             int num = this.m_ref -= 1;
            // A count below zero is logged and OnRelease is skipped, but the decrement is not
            // undone, so the stored count stays negative.
            if (0 > num)
            {
                IHelp.GetLogManager().LogError("CResIssue.Release Less Then 0!!");
            }
            else
            {
                this.OnRelease();
            }
            return  num;
        }
    }
}
