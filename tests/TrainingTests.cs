/*
 * Drives the Training scene through its menu entry, its try-out buttons, the shield touch and the
 * help overlay, checking dummy health, arrow state and scene changes. Tests shoot with
 * TrainingScenes.Shoot and fake the arrow's trigger against a named part of the current dummy
 * through Host.Trigger. TM, Health and Dummy read the manager's singleton and private fields on
 * each access, so they follow the dummy that replaces a killed one. Every test ends by asserting
 * that Host recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TrainingScenes;

public class TrainingTests : GameTest
{
    static TrainingManager TM { get { return TrainingManager.instance; } }
    static int Health { get { return TM.Get<int>("samanHealth"); } }
    static GameObject Dummy { get { return TM.Get<GameObject>("samanAdam"); } }
    /// <summary>
    /// Looks up the part on the current dummy by its child name: head, body or leg.
    /// </summary>
    static Collider2D Part(string name) { return Dummy.transform.Find(name).GetComponent<Collider2D>(); }

    static GameObject Hit(string part)
    {
        GameObject arrow = Shoot(TM);
        // One frame runs between release and the faked trigger, and one more after it so the hit
        // is handled before the caller checks.
        Host.RunFrames(1);
        Host.Trigger(arrow.GetComponent<Collider2D>(), Part(part));
        Host.RunFrames(1);
        return arrow;
    }

    static void Open()
    {
        // Loads Training directly, without the main menu; two frames let the scene's objects start
        // up.
        StartGame();
        SceneManager.LoadScene("Training");
        Host.RunFrames(2);
    }

    [Fact]
    public void HitsOnTheDummyTakeTheirDamageAndItDiesFadesAndComesBack()
    {
        StartGame(menu: true);
        IUMainMenu.instance.ButtonTraining();
        Host.RunFrames(2);
        Assert.Equal("Training", SceneManager.GetActiveScene().name);

        // Health trace: a body hit leaves 50, a following leg hit leaves 16, and a head hit after
        // that kills the dummy.
        GameObject arrow = Hit("body");
        Assert.True(arrow.GetComponent<ArrowMovementTraining>().isThrown);
        Assert.Same(Part("body").transform, arrow.transform.parent);
        Assert.Equal(50f, TM.Get<Slider>("samanHealthSlider").value);
        Hit("leg");
        Assert.Equal(16, Health);

        GameObject first = Dummy;
        Hit("head");
        // At 0.25 s the dead dummy is partly faded; by 0.55 s it is destroyed, which Unity's ==
        // reports as null, and a fresh dummy at full health and alpha 1 stands in its place.
        Host.RunSeconds(0.25f);
        Assert.InRange(first.GetComponent<SpriteRenderer>().color.a, 0.2f, 0.9f);
        Host.RunSeconds(0.3f);
        Assert.True(first == null);
        Assert.Equal(100, Health);
        Assert.Equal(1f, Dummy.GetComponent<SpriteRenderer>().color.a);

        Hit("head");
        // On a fresh dummy, one head shot takes all 100 at once.
        Assert.Equal(0, Health);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AFlamedArrowTriedFromTheShopSoundsFlamedAndKeepsBurningTheDummy()
    {
        StartGame();
        // TryArrow is set before Training loads, so the scene opens with the flamed arrow on the
        // bow.
        InventoryController.instance.TryArrow = ArrowType.Flamed;
        SceneManager.LoadScene("Training");
        Host.RunFrames(2);
        Assert.True(TM.PlayerBow.transform.Find("Arrow/fireAnim").gameObject.activeSelf);

        Hit("body");
        Assert.Equal("arrowThrowFlamed", SoundController.instance.Get<AudioSource>("sourceArrowThrow").LastOneShot.name);
        Host.RunSeconds(1f);
        // One second after the body hit, the burn has pushed health below the 50 a plain body hit
        // leaves, into the range 25 to 40.
        Assert.InRange(Health, 25, 40);

        GameObject burning = Dummy;
        // The burn keeps going until the dummy is destroyed within four seconds; health is back to
        // 100 one frame later.
        Assert.True(Host.RunUntil(() => burning == null, 4f));
        Host.RunFrames(1);
        Assert.Equal(100, Health);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TryOutButtonsChangeTheBowTheArrowAndTheShield()
    {
        Open();
        UITraining ui = UITraining.instance;
        // The buttons take the enum values as ints, and the Chukonu shows sprite 5 of Bow1Sprites.
        ui.ButtonBows((int)BowType.Chukonu);
        ui.ButtonArrowPowers((int)ArrowType.Strong);
        ui.ButtonShields((int)ShieldType.Long);
        Assert.Same(ui.Bow1Sprites[5], TM.PlayerBow.GetComponent<SpriteRenderer>().sprite);
        Assert.True(TM.PlayerBow.transform.Find("Arrow/strongAnim").gameObject.activeSelf);

        // The Chukonu draws fully on a short drag, and two more arrows follow the first.
        Host.RunSeconds(1.1f);
        GameObject arrow = TM.Get<GameObject>("activeArrow");
        Mouse(-3f, -2f, true);
        Mouse(-3.2f, -2.1f, true);
        // A drag of only 0.2 by 0.1 already reaches bowState 4 with this bow.
        Assert.Equal(4, arrow.GetComponent<ArrowMovementTraining>().Get<int>("bowState"));
        Mouse(-3.2f, -2.1f, false);
        Host.RunSeconds(0.5f);
        ArrowMovementTraining[] thrown = System.Array.FindAll(Object.FindObjectsOfType<ArrowMovementTraining>(), a => a.isThrown);
        Assert.Equal(3, thrown.Length);
        // Each of the two follow the first at a speed of its own.
        Assert.Equal(3, thrown.Select(a => a.GetComponent<Rigidbody2D>().velocity.x).Distinct().Count());

        // A strong arrow goes through the part it hits.
        Host.Trigger(arrow.GetComponent<Collider2D>(), Part("body"));
        // The strong arrow is left without a parent right after the trigger, unlike the body hit
        // in the first test, and the damage shows one frame later.
        Assert.Null(arrow.transform.parent);
        Host.RunFrames(1);
        Assert.Equal(50, Health);

        // A touch on the right half raises the shield, which is still up 2.1 s later and down by
        // 2.3 s.
        Touch(3f, -2f, TouchPhase.Began);
        Host.RunSeconds(2.1f);
        Assert.True(TM.Shield.activeSelf);
        Host.RunSeconds(0.2f);
        Assert.False(TM.Shield.activeSelf);

        // Bow3 previews the shot; each frame's new preview takes the old lines' own materials with them.
        ui.ButtonBows((int)BowType.Bow3);
        Host.RunSeconds(1.1f);
        Mouse(-3f, -2f, true);
        Mouse(-3.6f, -2.3f, true);
        // The preview is the LineRenderer that is not on an arrow. After one more held frame, its
        // material is destroyed and so compares false.
        Material preview = Object.FindObjectsOfType<LineRenderer>().First(l => !l.GetComponent<ArrowMovementTraining>()).material;
        Mouse(-3.6f, -2.3f, true);
        Assert.False(preview);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ATouchOnTheRightHalfRaisesTheShieldAndSpendsTheCharge()
    {
        Open();
        GameObject timer = TM.Get<GameObject>("shieldTimer");
        // A touch on the left half leaves the shield down.
        Touch(-3f, -2f, TouchPhase.Began);
        Assert.False(TM.Shield.activeSelf);

        Touch(3f, -2f, TouchPhase.Began);
        Assert.True(TM.Shield.activeSelf && timer.activeSelf && TM.IsNonPermeableShieldActive);
        Assert.Equal(0, TM.ShieldUse);
        Assert.InRange(timer.GetComponent<ShieldTimer>().TimeLeft, 1.1f, 1.2f);
        Touch(3f, -2f, TouchPhase.Ended);
        Assert.False(UITraining.instance.ShieldImage.gameObject.activeSelf);

        // Behind the shield a release only empties the bow.
        Assert.False(Shoot(TM).GetComponent<ArrowMovementTraining>().isThrown);
        Host.RunSeconds(0.1f);
        Assert.False(TM.Shield.activeSelf || timer.activeSelf);

        // ShieldUse is 0 after the first raise, so a second right-half touch raises nothing.
        Touch(3f, -2f, TouchPhase.Began);
        Assert.False(TM.Shield.activeSelf);

        // A new dummy gives the charge back.
        Hit("head");
        Host.RunSeconds(0.6f);
        Assert.Equal(1, TM.ShieldUse);
        Assert.True(UITraining.instance.ShieldImage.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheHelpOverlayPausesAndBackResumesThenLeavesForTheShop()
    {
        Open();
        UITraining ui = UITraining.instance;
        Assert.True(ui.IsInvoking("TutorialButtonAnim"));
        ui.ButtonTutorial();
        Assert.True(TM.IsGamePaused && ui.Get<GameObject>("tutorialScreen").activeSelf);
        Assert.False(ui.IsInvoking("TutorialButtonAnim"));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("TutorialShown", 0));
        // While the game is paused, neither a touch nor a bow release takes effect.
        Touch(3f, -2f, TouchPhase.Began);
        Assert.False(TM.Shield.activeSelf);
        Assert.False(Shoot(TM).GetComponent<ArrowMovementTraining>().isThrown);

        // The first Escape closes the overlay and resumes play; a second Escape, with the overlay
        // closed, loads Shop.
        Input.PressKey(KeyCode.Escape);
        Host.RunFrames(1);
        Assert.False(TM.IsGamePaused || ui.Get<GameObject>("tutorialScreen").activeSelf);
        Touch(3f, -2f, TouchPhase.Began);
        Assert.True(TM.Shield.activeSelf);

        Input.PressKey(KeyCode.Escape);
        Host.RunFrames(2);
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Exceptions);
    }
}
