/*
 * Checks that WaitScreen reports IsShowing as true after Show and as false after Close.
 */
using Jira;
using Xunit;

namespace Tests
{
    public class WaitScreenTests
    {
        [Fact]
        public void ShowDisplaysTheScreenUntilClose()
        {
            WaitScreen screen = new WaitScreen();
            screen.Show("Loading");
            Assert.True(screen.IsShowing);
            screen.Close();
            Assert.False(screen.IsShowing);
        }
    }
}
