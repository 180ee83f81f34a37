using Platform;
using Xamarin.Forms;
using Xunit;

namespace BelbeVo.Tests
{
    public class ShellTests
    {
        [Fact]
        public void App_starts_with_the_shell_and_the_home_page_in_detail()
        {
            var main = Start.App(folder => Start.Config(folder));

            Assert.IsType<MasterPage>(main.Master);
            var home = Assert.IsType<NavigationPage>(main.Detail).CurrentPage;
            Assert.IsType<accueil>(home);
            Assert.Same(home, Phone.TopPage);
            Assert.Empty(Phone.Crashes);
        }
    }
}
