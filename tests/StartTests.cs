using Xunit;

namespace WLMConverterWizard.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnStepOneInTrialMode()
        {
            using (var h = new Harness())
            {
                Assert.Equal(1, h.Get("threadCount"));
                Assert.True((bool)h.Get("useDefaultSettings"));
                Assert.False(string.IsNullOrEmpty(h.Ui(() => h.Window.Text)));
            }
        }
    }
}
