using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstSceneRunsFramesAndQuits()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), "frames 10\nquit\n");
            Assert.Contains("> frames 10", output);
            Assert.Contains("> quit", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
