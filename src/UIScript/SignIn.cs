using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
namespace ZaldaDor.Logic
{
    /// <summary>
    /// Holds no state or members; constructing it has no side effects.
    /// </summary>
    public class CSignIn
    {
        public CSignIn() 
        {
        }// end CSignIn

    } // end CSignIn
}// end ZaldaDor.Logic
