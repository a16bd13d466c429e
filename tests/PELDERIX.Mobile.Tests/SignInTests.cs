using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class SignInTests : PhoneTest
    {
        [Fact]
        public void StartOpensSignInWithoutAccountAndDashboardWithOne()
        {
            Assert.Equal("== Sign In ==", Title);
            SignUp();
            Assert.Equal("== Dashboard ==", Title);

            Restart();
            Assert.Equal("== Dashboard ==", Title);
        }

        [Fact]
        public void BookToPayment()
        {
            string id = Book(2);
            Assert.Equal("== Payment ==", Title);
            Assert.Contains("status 1", ServerLog.ToString());
            Assert.NotEmpty(id);
        }
    }
}
