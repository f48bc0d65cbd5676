using JaldaVex.Example;
using Xunit;

namespace JaldaVex.Tests
{
    // Jobs 1 and 2, D1: the start shows the tutorial once, then the login form.
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheTutorialThenTheLogin()
        {
            string settings;
            using (var phone = new Phone())
            {
                settings = phone.Settings;
                phone.Sees("=== TutorialPage").Do("tap Inizia").Sees("=== LoginPage");
                Assert.StartsWith("comando sconosciuto", Screen.Command("dance"));
            }
            using (var again = new Phone(settings))
                again.Sees("=== LoginPage");
        }
    
        [Fact]
        public void LoginThenFirstCarReachesHome()
        {
            var nick = Phone.NewAccount();
            using (var phone = new Phone())
            {
                phone.Do("tap Inizia").LogIn(nick).AddFirstCar().Sees("schede: *Home | Auto | Oggi | Profilo");
            }
        }
    }
}
