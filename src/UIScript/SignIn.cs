using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.MyResource;
namespace ZaldaDor.Logic
{
    public class CSignIn
    {
        public CSignIn() 
        {
        }// end CSignIn

    } // end CSignIn
}// end ZaldaDor.Logic
