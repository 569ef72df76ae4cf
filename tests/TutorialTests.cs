/*
 * Walks the Tutorial scene from the main menu's single-game button to its end in SingleMain,
 * tracking progress by which step text is active. StepsToTheHeadShot drives the opening
 * draw-and-release steps and returns the first enemy. The tests then hit that enemy, and
 * ShieldToTheEnd waits for a thrown enemy arrow and fakes its trigger on the raised shield. The
 * second test checks that body hits, and a head shot on the shield step's enemy, don't stall the
 * steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TrainingScenes;

public class TutorialTests : GameTest
{
    static TutorialManager TM { get { return TutorialManager.instance; } }
    /// <summary>
    /// Reads the texts array given to the manager; index 0 is the starting text.
    /// </summary>
    static bool Shows(int text) { return TM.Get<GameObject[]>("texts")[text].activeSelf; }
    static Collider2D Part(TutorialEnemy enemy, string name) { return enemy.transform.Find(name).GetComponent<Collider2D>(); }

    static GameObject Hit(TutorialEnemy enemy, string part)
    {
        GameObject arrow = Shoot(TM);
        // Unlike the training Hit, this fakes the trigger in the frame right after release, with
        // no extra frame first.
        Host.Trigger(arrow.GetComponent<Collider2D>(), Part(enemy, part));
        Host.RunFrames(1);
        return arrow;
    }

    // From the main menu's Single through the first steps to the head-shot text; gives the first enemy.
    static TutorialEnemy StepsToTheHeadShot()
    {
        StartGame(menu: true);
        IUMainMenu.instance.ButtonSingleGame();
        Host.RunFrames(2);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        var enemy = Object.FindObjectOfType<TutorialEnemy>();

        // The steps are press, hold at the drag point, then release, and each step's text must
        // appear within its timeout before the next input.
        Host.RunSeconds(1.5f);
        Mouse(-3f, -2f, true);
        Assert.True(Host.RunUntil(() => Shows(1), 2f));
        Mouse(-6f, -3f, true);
        Assert.True(Host.RunUntil(() => Shows(2), 2f));
        Assert.True(Host.RunUntil(() => Shows(3), 3f));
        Mouse(-6f, -3f, false);
        Assert.True(Host.RunUntil(() => Shows(4), 2f));
        return enemy;
    }

    // The next enemy's arrow on the raised shield ends the tutorial in the single game.
    static void ShieldToTheEnd()
    {
        TutorialEnemyArrow shot = null;
        // Waits up to 6 s for any thrown enemy arrow, capturing it in shot from inside the lambda.
        Assert.True(Host.RunUntil(() => (shot = Object.FindObjectsOfType<TutorialEnemyArrow>().FirstOrDefault(a => a.isThrown)) != null, 6f));
        Touch(3f, -2f, TouchPhase.Began);
        GameObject shield = TM.Get<GameObject>("shield");
        Host.Trigger(shot.GetComponent<Collider2D>(), shield.GetComponent<Collider2D>());
        // The shield hit switches from text 5 to text 6 at once.
        Assert.True(Shows(6) && !Shows(5));

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "SingleMain", 5f));
        // The first test relies on this flag when it expects the next Single press to open
        // SingleMain.
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("TutorialFinished", 0));
    }

    [Fact]
    public void TheStepsLeadToAHeadShotAndTheShieldThenTheTutorialEndsInTheSingleGame()
    {
        var enemy = StepsToTheHeadShot();
        GameObject arrow = Hit(enemy, "head");
        Assert.Same(Part(enemy, "head").transform, arrow.transform.parent);
        Assert.True(enemy.dying);
        Assert.True(Host.RunUntil(() => Shows(5), 1.5f));
        Assert.True(Host.RunUntil(() => enemy == null, 2f));

        ShieldToTheEnd();
        SceneManager.LoadScene("MainMenu");
        Host.RunFrames(2);
        IUMainMenu.instance.ButtonSingleGame();
        Host.RunFrames(2);
        Assert.Equal("SingleMain", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ABodyHitBeforeTheHeadShotAndAHeadShotAtTheShieldStepsEnemyStillEndInTheSingleGame()
    {
        var enemy = StepsToTheHeadShot();
        Hit(enemy, "body");
        Hit(enemy, "body");
        // Two body hits don't set dying; only the head hit that follows moves the steps on to text
        // 5.
        Assert.False(enemy.dying);
        Hit(enemy, "head");
        Assert.True(Host.RunUntil(() => Shows(5), 1.5f));

        TutorialEnemy next = null;
        Assert.True(Host.RunUntil(() => (next = Object.FindObjectsOfType<TutorialEnemy>().FirstOrDefault(e => e != enemy)) != null, 3f));
        Hit(next, "head");
        // The next enemy, any TutorialEnemy other than the first, isn't set dying by a head shot
        // at this step.
        Assert.False(next.dying);

        ShieldToTheEnd();
        Assert.Empty(Host.Exceptions);
    }
}
