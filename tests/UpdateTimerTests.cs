using Xunit;

public class UpdateTimerTests
{
    [Fact]
    public void CallbackFiresOncePerExpiryUntilReset()
    {
        var calls = 0;
        var timer = new UpdateTimer(1f, () => ++calls);
        timer.U(0.5f);
        Assert.False(timer.ResetIfExpired());
        timer.U(0.5f);
        timer.U(0.5f);
        Assert.Equal(1, calls);
        Assert.True(timer.ResetIfExpired());
        Assert.Equal(0f, timer.Time);
        timer.U(1f);
        Assert.Equal(2, calls);
    }
}
