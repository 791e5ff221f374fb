using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class FormPrintTest
    {
        [Fact]
        public void AnAmountWithCommasKeepsItsIntegerPartAndExactFraction()
        {
            // Rounding 1234.99999 to four places would carry into the integer part.
            Assert.Equal("1,234.99999", FormatHelper.NumFormatToDisplayString(1234.99999m));
        }
    }
}
