using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerSignsUpAndReachesMain()
    {
        using var s = new Session();
        Assert.Equal("entry", s.Scene);
        s.SignUp("Tester");
        Assert.False(string.IsNullOrEmpty(LocalDB.Token));
        Assert.True(Session.Active("tile0"));
    }
}
