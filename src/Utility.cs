/*
 * Declares an empty class with only a parameterless constructor.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DalviDor
{
    public class Utility
    {
        public Utility()
        {
        }
    }
}
