using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstLaunchShowsOnboardingThenLoginAndTheNextLaunchGoesStraightToLogin()
		{
			string phone = NewPhone();
			string first = Run(phone, "row 1 2", "tap 4");
			Assert.Equal("Page_Loading", Page(first));
			Assert.Contains("KNOW BEFORE YOU GO", first);
			Assert.Contains("GET LOCAL ALERTS", After(first, "row 1 2"));
			Assert.Equal("Page_LoginByEmail", Page(After(first, "tap 4")));

			string next = Run(phone);
			Assert.DoesNotContain("Page_PreLoginWelcome", next);
			Assert.Contains("=== Page_LoginByEmail", next);
		}
	}
}
