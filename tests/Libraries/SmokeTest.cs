namespace Security.Tests.Libraries
{
    public class SmokeTest
    {
        [Xunit.Fact]
        public void Builds() { }
    }
}
