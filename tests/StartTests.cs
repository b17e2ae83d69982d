/*
 * Runs Main once, then checks for exit code zero, the title state, a 1–6 placement and gained
 * experience.
 */
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void TheExamplePlaysOneMatchFromTheTitleToTheResultAndBack()
    {
        Assert.Equal(0, Program.Main());
        Assert.True(Now(StateManager.Title));
        Assert.InRange(ScoreManager.Instance.playerOrder, 1, 6);
        Assert.True(ScoreManager.Instance.Exp > 0);
    }
}
