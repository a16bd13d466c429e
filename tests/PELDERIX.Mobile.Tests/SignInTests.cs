using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class SignInTests : PhoneTest
    {
        [Fact]
        public void StartOpensSignInWithoutAccountAndDashboardWithOne()
        {
            // A fresh files folder holds no account, so the launcher opens Sign In.
            Assert.Equal("== Sign In ==", Title);
            SignUp();
            Assert.Equal("== Dashboard ==", Title);

            Restart();
            Assert.Equal("== Dashboard ==", Title);
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndAnEmptyPhoneThenSavesTheAccount()
        {
            // The later successful sign-in shows 0811000001 with koperasi is an account the server
            // accepts, so only the password is wrong here.
            SignIn("0811000001", "salah");
            Assert.Contains("Login gagal, username/pass salah !", Screen);
            Phone.Tap("OK");

            SignIn("", "koperasi");
            // An empty phone is refused with a toast, not a dialog, and the screen stays on Sign
            // In.
            Assert.Contains("-- toast: Please fill Phone ! --", Screen);
            Assert.Equal("== Sign In ==", Title);

            SignIn("0811000001", "koperasi");
            Assert.Equal("== Dashboard ==", Title);
            Restart();
            Assert.Equal("== Dashboard ==", Title);
        }

        [Fact]
        public void SignUpRefusesARegisteredPhoneAWrongCodeAndUnequalPasswordsThenMakesTheAccount()
        {
            Phone.Tap("txtSignUp");
            Phone.Type("txtPhone", "0811000001");
            Phone.Tap("btnSignUp");
            Assert.Contains("Maaf, no telepon ini sudah terdaftar !", Screen);
            Phone.Tap("OK");

            Phone.Type("txtPhone", "0812555");
            Phone.Tap("btnSignUp");
            // The code is read from the SMS line the server logged for this phone; appending a 0
            // makes a wrong one.
            string code = SmsCode("0812555");
            Phone.Type("txtKode", code + "0");
            Phone.Tap("btnSignUp");
            Assert.Contains("Maaf, kode registrasi tdk valid !", Screen);
            Phone.Tap("OK");
            Phone.Type("txtKode", code);
            Phone.Tap("btnSignUp");

            Phone.Type("txtUsername", "Budi");
            Phone.Type("txtPassword", "rahasia");
            Phone.Type("txtPassword2", "rahasia2");
            Phone.Tap("btnSignUp");
            Assert.Contains("Please re-type password !", Screen);
            Phone.Tap("OK");
            Phone.Type("txtPassword2", "rahasia");
            Phone.Tap("btnSignUp");
            Assert.Equal("== Dashboard ==", Title);

            // Three Backs go from Dashboard past the sign-up screens to Sign In; the new account
            // then signs in with its password.
            for (int i = 0; i < 3; i++)
                Phone.Back();
            Assert.Equal("== Sign In ==", Title);
            SignIn("0812555", "rahasia");
            Assert.Equal("== Dashboard ==", Title);
        }

        [Fact]
        public void BackOnSignInAsksAndYaClosesTheApp()
        {
            Phone.Back();
            Assert.Contains("Anda ingin keluar dari aplikasi ini ?", Screen);
            Phone.Tap("Ya");
            // Ya closes the app rather than leaving Sign In open.
            Assert.True(Phone.IsClosed);
        }
    }
}
