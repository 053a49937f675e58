using Xunit;

public class BuildTests
{
    [Fact]
    public void Placeholder() { }
}
