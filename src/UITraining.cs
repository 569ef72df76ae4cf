/*
 * Runs the training scene's UI as a singleton. Its button handlers swap sprites on the player's
 * visible equipment and push the chosen bow, arrow type, shield and character into the
 * TrainingManager singleton. The panel buttons keep at most one container open. The shield buttons
 * hold a normal and a pressed sprite shared by two shield images, and the tutorial screen pauses
 * TrainingManager while it is open. Other scripts can read the bow and arrow sprite arrays through
 * properties.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UITraining : SingletonBehaviour<UITraining> {

    /// <summary>
    /// buttonImages, normalSprites, pressedSprites and containers are index-aligned: entry i of
    /// each belongs to the same panel button.
    /// </summary>
    [SerializeField] private Image[] buttonImages;
    [SerializeField] private Sprite[] normalSprites;
    [SerializeField] private Sprite[] pressedSprites;

    [SerializeField] private GameObject[] containers;

    [SerializeField] private Sprite[] arrowSprites;
    [SerializeField] private Sprite[] bow1Sprites;
    [SerializeField] private Sprite[] bow2Sprites;
    [SerializeField] private Sprite[] bow3Sprites;
    [SerializeField] private Sprite[] bow4Sprites;

    [SerializeField] private SpriteRenderer sadakSR;
    [SerializeField] private Sprite[] sadakSprites;

    [SerializeField] private SpriteRenderer helmetSR;
    [SerializeField] private Sprite[] helmetSprites;

    [SerializeField] private SpriteRenderer armorSR;
    [SerializeField] private Sprite[] armorSprites;

    [SerializeField] private SpriteRenderer shieldSR;
    [SerializeField] private Sprite[] shieldSprites;
    [SerializeField] private Sprite[] shieldImageNormalSprites;
    [SerializeField] private Sprite[] shieldImagePressedSprites;
    [SerializeField] private Image shieldImage;
    [SerializeField] private Image shieldImage2;

    [SerializeField] private GameObject tutorialButton;
    [SerializeField] private GameObject tutorialScreen;

    [SerializeField] private Image itemImage;
    [SerializeField] private Sprite[] itemSprites;


    /// <summary>
    /// Sprites for the currently chosen shield, read by ShieldNormalImage and ShieldPressedImage.
    /// Start sets them to entry 0 before any shield is picked.
    /// </summary>
    private Sprite shieldImageNormalSprite;
    private Sprite shieldImagePressedSprite;

    public Sprite[] Bow1Sprites {
        get { return bow1Sprites; }
    }
    public Sprite[] Bow2Sprites {
        get { return bow2Sprites; }
    }
    public Sprite[] Bow3Sprites {
        get { return bow3Sprites; }
    }
    public Sprite[] Bow4Sprites {
        get { return bow4Sprites; }
    }
    public Sprite[] ArrowSprites {
        get { return arrowSprites; }
    }

    public Image ShieldImage {
        get { return shieldImage; }
    }
    public Image ShieldImage2 {
        get { return shieldImage2; }
    }


    void Start() {
        shieldImageNormalSprite = shieldImageNormalSprites[0];
        shieldImagePressedSprite = shieldImagePressedSprites[0];

        // Until the tutorial has been opened once, the tutorial button is shaken every 5 seconds,
        // starting after 2. ButtonTutorial stores the flag and cancels the shaking.
        if (EncryptedPlayerPrefs.GetInt("TutorialShown", 0) == 0) {
            InvokeRepeating("TutorialButtonAnim", 2f, 5f);
        }

        ItemType itemType = InventoryController.instance.TryItem;
        // The ItemType value is used directly as an index, so itemSprites must follow the enum's
        // order.
        itemImage.sprite = itemSprites[(int)itemType];
    }

    void Update() {
        // Escape closes the tutorial screen when it is open, and otherwise leaves for the Shop
        // scene.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (tutorialScreen.activeSelf) {
                ButtonTutorialBack();
            } else {
                ButtonShop();
            }
        }
    }

    private void TutorialButtonAnim() {
        iTween.ShakeScale(tutorialButton, new Vector3(0.05f, 0.05f, 0f), 1f);
    }

    public void ButtonShop() {
        SoundController.instance.PlayButtonClickSound();
        SceneManager.LoadScene("Shop");
    }

    public void ButtonContainers(int activeIndex) {
        SoundController.instance.PlayButtonClickSound();

        // Clicking the open panel's button closes it. Clicking any other button closes every panel
        // and resets all button sprites before opening the chosen one.
        if (containers[activeIndex].activeSelf) {
            containers[activeIndex].SetActive(false);
            buttonImages[activeIndex].sprite = normalSprites[activeIndex];
        } else {
            for (int i = 0; i < containers.Length; i++) {
                containers[i].SetActive(false);
                buttonImages[i].sprite = normalSprites[i];
            }

            containers[activeIndex].SetActive(true);
            buttonImages[activeIndex].sprite = pressedSprites[activeIndex];
        }
    }

    public void ButtonCharacters(int index) {
        // Each character picks a fixed bow, helmet and armor through the same handlers the
        // equipment buttons use. This means the bow choice also reaches TrainingManager, and each
        // of the three calls plays the click sound.
        if (index == (int)CharacterType.Janissary) {
            SingletonBehaviour<UITraining>.instance.ButtonBows(9);
            SingletonBehaviour<UITraining>.instance.ButtonHelmets(11);
            SingletonBehaviour<UITraining>.instance.ButtonArmors(7);

            shieldImage2.gameObject.SetActive(false);
            SingletonBehaviour<TrainingManager>.instance.ShieldUse -= 1;
        } else if (index == (int)CharacterType.Bogatyr) {
            SingletonBehaviour<UITraining>.instance.ButtonBows(10);
            SingletonBehaviour<UITraining>.instance.ButtonHelmets(12);
            SingletonBehaviour<UITraining>.instance.ButtonArmors(8);

            shieldImage2.gameObject.SetActive(false);
            SingletonBehaviour<TrainingManager>.instance.ShieldUse -= 1;
        } else if (index == (int)CharacterType.Templar) {
            SingletonBehaviour<UITraining>.instance.ButtonBows(11);
            SingletonBehaviour<UITraining>.instance.ButtonHelmets(13);
            SingletonBehaviour<UITraining>.instance.ButtonArmors(9);

            // For Templar, which shield image appears depends on ShieldUse. If it is already 1 or
            // more, the second image is shown and ShieldUse becomes 2; otherwise the first image
            // is shown and ShieldUse becomes 1.
            if (SingletonBehaviour<TrainingManager>.instance.ShieldUse >= 1) {
                shieldImage2.gameObject.SetActive(true);
                SingletonBehaviour<TrainingManager>.instance.ShieldUse = 2;
            } else {
                shieldImage.gameObject.SetActive(true);
                SingletonBehaviour<TrainingManager>.instance.ShieldUse = 1;
            }
        }

        SingletonBehaviour<TrainingManager>.instance.CurrentCharacter = (CharacterType)index;
    }

    public void ButtonBows(int index) {
        SoundController.instance.PlayButtonClickSound();
        // The bow and arrow sprite arrays are read with index - 1 (index 1 reads entry 0), while
        // sadakSprites is read with index itself, and the same index is cast to BowType.
        // ActiveArrowSpriteIndex is set before ChangeActiveArrowSprite is called.
        SingletonBehaviour<TrainingManager>.instance.PlayerBow.GetComponent<SpriteRenderer>().sprite = bow1Sprites[index - 1];
        SingletonBehaviour<TrainingManager>.instance.PlayerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowSprites[index - 1];
        SingletonBehaviour<TrainingManager>.instance.ActiveArrowSpriteIndex = index - 1;
        SingletonBehaviour<TrainingManager>.instance.ChangeActiveArrowSprite();
        SingletonBehaviour<TrainingManager>.instance.CurrentBow = (BowType)index;

        sadakSR.sprite = sadakSprites[index];
    }

    public void ButtonHelmets(int index) {
        SoundController.instance.PlayButtonClickSound();

        helmetSR.sprite = helmetSprites[index];
    }

    public void ButtonArmors(int index) {
        SoundController.instance.PlayButtonClickSound();

        armorSR.sprite = armorSprites[index];
    }

    public void ButtonArrowPowers(int index) {
        SoundController.instance.PlayButtonClickSound();
        
        SingletonBehaviour<TrainingManager>.instance.ChangeArrowType((ArrowType)index);
    }

    public void ButtonShields(int index) {
        SoundController.instance.PlayButtonClickSound();
        // index serves as the ShieldType value and as the position in all three shield sprite
        // arrays. Both shield images drop back to the new normal sprite.
        SingletonBehaviour<TrainingManager>.instance.CurrentShield = (ShieldType)index;
        shieldSR.sprite = shieldSprites[index];
        shieldImageNormalSprite = shieldImageNormalSprites[index];
        shieldImagePressedSprite = shieldImagePressedSprites[index];
        shieldImage.sprite = shieldImageNormalSprite;
        shieldImage2.sprite = shieldImageNormalSprite;
    }

    public void ShieldNormalImage() {
        shieldImage.sprite = shieldImageNormalSprite;
        shieldImage2.sprite = shieldImageNormalSprite;
    }

    public void ShieldPressedImage(int shieldUse) {
        // A shieldUse of 1 presses the second image, and any other value presses the first.
        // ShieldNormalImage restores both.
        if (shieldUse == 1) {
            shieldImage2.sprite = shieldImagePressedSprite;
        } else {
            shieldImage.sprite = shieldImagePressedSprite;
        }
    }

    public void ButtonTutorial() {
        // Opening the tutorial pauses TrainingManager and stores the shown flag. This stops the
        // shake for now, and on later loads Start no longer starts it.
        SingletonBehaviour<TrainingManager>.instance.IsGamePaused = true;
        tutorialScreen.SetActive(true);
        EncryptedPlayerPrefs.SetInt("TutorialShown", 1);
        CancelInvoke("TutorialButtonAnim");
    }

    public void ButtonTutorialBack() {
        // Closing the screen unpauses TrainingManager; the stored flag stays set.
        tutorialScreen.SetActive(false);
        SingletonBehaviour<TrainingManager>.instance.IsGamePaused = false;
    }
}
