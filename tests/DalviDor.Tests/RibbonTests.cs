/*
 * Checks that the ribbon XML returned for the Outlook explorer parses and names Ribbon_Load as its
 * onLoad callback.
 */
using System.Xml.Linq;
using Xunit;

namespace DalviDor.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void GetCustomUI_returns_the_embedded_ribbon_whose_onLoad_is_Ribbon_Load()
        {
            var xml = new Ribbon().GetCustomUI("Microsoft.Outlook.Explorer");

            Assert.Equal("Ribbon_Load", (string)XDocument.Parse(xml).Root.Attribute("onLoad"));
        }
    }
}
