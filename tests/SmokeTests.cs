using Xunit;
using Pelvivel.UltraGraphics;

public class SmokeTests
{
    [Fact]
    public void ControlStartsWithOneLayer()
    {
        using (var cad = new MyCAD())
            Assert.Equal(0, cad.CurrentLayerId);
    }
}
