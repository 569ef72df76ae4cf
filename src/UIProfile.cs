/*
 * Drives the profile and inventory screen. On Start it reads the equipped gear, owned items and
 * unlocked slot count from InventoryController and EncryptedPlayerPrefs, shows them on sprite
 * renderers and images, and fills the statistics texts. Button callbacks change the character,
 * bow, helmet, armor, arrow, shield and items, write each choice back to InventoryController and
 * refresh the preview sprites. Item slots cost coins, or diamonds when coins fall short, and each
 * purchase raises "ActiveItemsCount", which SetItemSlots reads to decide which slots and add
 * buttons appear. Escape closes the purchase panel if it is open, and otherwise returns to the
 * main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIProfile : SingletonBehaviour<UIProfile>
{
    [SerializeField]
    private GameObject iAPPanel = null;
    [SerializeField]
    private Text CoinsSpentText = null;
    [SerializeField]
    private Text HoursPlayedText = null;
    [SerializeField]
    private Text SingleMaxKillText = null;
    [SerializeField]
    private Text SingleTotalKillText = null;
    [SerializeField]
    private Text SingleTotalDeathsText = null;
    [SerializeField]
    private Text SingleKillDeathRatioText = null;
    [SerializeField]
    private Text MultiTotalKillText = null;
    [SerializeField]
    private Text MultiTotalDeathsText = null;
    [SerializeField]
    private Text MultiKillDeathRatioText = null;
    [SerializeField]
    private Image[] categoryImages = null;
    [SerializeField]
    private Sprite catNormalSprite = null;
    [SerializeField]
    private Sprite catPressedSprite = null;
    [SerializeField]
    private GameObject[] catContainers = null;
    [SerializeField]
    private Image[] buttonImages = null;
    [SerializeField]
    private Sprite[] normalSprites = null;
    [SerializeField]
    private Sprite[] pressedSprites = null;
    [SerializeField]
    private GameObject[] containers = null;
    [SerializeField]
    private GameObject arrowFireAnim = null;
    [SerializeField]
    private GameObject arrowStrongAnim = null;
    [SerializeField]
    private SpriteRenderer arrowSR = null;
    [SerializeField]
    private Sprite[] arrowSprites = null;
    [SerializeField]
    private SpriteRenderer bowSR = null;
    [SerializeField]
    private Sprite[] bowSprites = null;
    [SerializeField]
    private SpriteRenderer sadakSR = null;
    [SerializeField]
    private Sprite[] sadakSprites = null;
    [SerializeField]
    private SpriteRenderer helmetSR = null;
    [SerializeField]
    private Sprite[] helmetSprites = null;
    [SerializeField]
    private SpriteRenderer armorSR = null;
    [SerializeField]
    private Sprite[] armorSprites = null;
    [SerializeField]
    private SpriteRenderer shieldSR = null;
    [SerializeField]
    private Sprite[] shieldSprites = null;
    [SerializeField]
    private Image[] ownedItemImages = null;
    [SerializeField]
    private Image[] currentItemImages = null;
    [SerializeField]
    private GameObject[] itemAddButtons = null;
    [SerializeField]
    private Sprite[] itemSprites = null;
    [SerializeField]
    private GameObject diamonds4CoinsPopup = null;

    private string diamond4CoinItemTypeString = null;
    /// <summary>
    /// Diamond price worked out in ItemPlaceAdd when coins are too few, then spent by
    /// ButtonDiamond4CoinsPopupYes.
    /// </summary>
    private int diamond4CoinDcnt = 0;

    public Sprite[] ArrowSprites
    {
        get { return arrowSprites; }
    }

    private void Start()
    {
        GetCurrentItems();
        SetStatistics();
    }

    private void Update()
    {
        // With the purchase panel open, Escape closes only that panel and does not leave the
        // scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (iAPPanel.activeSelf)
            {
                ButtonIAPDone();
            }
            else
            {
                SceneManager.LoadScene("MainMenu");
            }
        }
    }

    private void GetCurrentItems()
    {
        // One bow index picks the bow, arrow and sadak sprites from three parallel arrays, so
        // those arrays must share the BowType ordering.
        int index = (int)InventoryController.instance.CurrentBow;
        bowSR.sprite = bowSprites[index];
        arrowSR.sprite = arrowSprites[index];
        sadakSR.sprite = sadakSprites[index];

        index = (int)InventoryController.instance.CurrentHelmet;
        helmetSR.sprite = helmetSprites[index];

        index = (int)InventoryController.instance.CurrentArmor;
        armorSR.sprite = armorSprites[index];

        index = (int)InventoryController.instance.CurrentShield;
        shieldSR.sprite = shieldSprites[index];

        List<ItemType> ownedItems = InventoryController.instance.OwnedItems;

        // Owned item values are offset by one here: value 1 lights ownedItemImages[0], so every
        // owned item needs a value of at least 1.
        for (int i = 0; i < ownedItems.Count; ++i)
        {
            int item = (int)ownedItems[i];
            ownedItemImages[item - 1].color = Color.white;
            ownedItemImages[item - 1].GetComponent<Button>().enabled = true;
        }

        SetItemSlots();

        ArrowType currArrow = InventoryController.instance.CurrentArrow;

        // Only switches an animation on, and turns neither one off here.
        if (currArrow == ArrowType.Flamed)
        {
            arrowFireAnim.SetActive(true);
        }
        else if (currArrow == ArrowType.Strong)
        {
            arrowStrongAnim.SetActive(true);
        }
    }

    /// <summary>
    /// Sets each slot i to one of four states. A slot holding an equipped item shows it. An empty
    /// slot below freeSlots shows the Null sprite. The first locked slot (i == freeSlots) shows its
    /// add button. Later slots are hidden. Slot i owns itemAddButtons[i - 1], so slot 0 has no add
    /// button. For example, with freeSlots 2 and one item: slot 0 shows the item, slot 1 shows
    /// Null, slot 2 shows add button 1, and slots 3 onward are hidden.
    /// </summary>
    private void SetItemSlots()
    {
        List<ItemType> currentItems = InventoryController.instance.CurrentItems;
        // With no stored value, the player has one unlocked slot.
        int freeSlots = EncryptedPlayerPrefs.GetInt("ActiveItemsCount", 1);

        for (int i = 0; i < currentItemImages.Length; ++i)
        {
            if (currentItems.Count > i)
            {
                int item = (int)currentItems[i];
                currentItemImages[i].sprite = itemSprites[item];
                currentItemImages[i].GetComponent<Button>().enabled = true;

                if (i > 0)
                {
                    itemAddButtons[i - 1].SetActive(false);
                }
            }
            else if (i < freeSlots)
            {
                currentItemImages[i].gameObject.SetActive(true);
                currentItemImages[i].sprite = itemSprites[(int)ItemType.Null];

                if (i > 0)
                {
                    itemAddButtons[i - 1].SetActive(false);
                }
            }
            else if (i == freeSlots)
            {
                // The purchasable slot keeps whatever sprite it already had.
                currentItemImages[i].gameObject.SetActive(true);

                if (i > 0)
                {
                    itemAddButtons[i - 1].SetActive(true);
                }
            }
            else
            {
                currentItemImages[i].gameObject.SetActive(false);

                if (i > 0)
                {
                    itemAddButtons[i - 1].SetActive(false);
                }
            }
        }
    }

    private void SetStatistics()
    {
        // Coins Spent
        int coinsSpent = EncryptedPlayerPrefs.GetInt("CoinsSpent", 0);
        CoinsSpentText.text = LocalizationManager.Instance.GetText("COINS_SPENT") + coinsSpent;
        CoinsSpentText.font = LocalizationManager.Instance.GetFont();

        // Hours Played
        int secondsPlayed = EncryptedPlayerPrefs.GetInt("HoursPlayed", 0);

        // Whole hours, minutes and seconds are each shown to at least two digits, so 90061
        // seconds appears as 25:01:01.
        TimeSpan t = TimeSpan.FromSeconds(secondsPlayed);
        string timePlayed = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);

        HoursPlayedText.text = LocalizationManager.Instance.GetText("HOURS_PLAYED") + timePlayed;
        HoursPlayedText.font = LocalizationManager.Instance.GetFont();

        // Single Max Kill Streak
        int sMaxKill = EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0);
        SingleMaxKillText.text = LocalizationManager.Instance.GetText("MAX_KILL_STREAK") + sMaxKill;
        SingleMaxKillText.font = LocalizationManager.Instance.GetFont();

        // Single Total Kills
        int sTotalKill = EncryptedPlayerPrefs.GetInt("SingleTotalKills", 0);
        SingleTotalKillText.text = LocalizationManager.Instance.GetText("TOTAL_KILLS") + sTotalKill;
        SingleTotalKillText.font = LocalizationManager.Instance.GetFont();

        // Single Total Deaths
        int sTotalDeaths = EncryptedPlayerPrefs.GetInt("SingleTotalDeaths", 0);
        SingleTotalDeathsText.text = LocalizationManager.Instance.GetText("TOTAL_DEATHS") + sTotalDeaths;
        SingleTotalDeathsText.font = LocalizationManager.Instance.GetFont();

        // Single Kill Death Ratio
        int sRatio = 0;

        // The zero check avoids dividing by zero, and integer division truncates: 30 kills and 10
        // deaths give 3000 / 40 = 75%, while 2 kills and 1 death give 66%.
        if (sTotalKill + sTotalDeaths != 0)
            sRatio = (100 * sTotalKill) / (sTotalKill + sTotalDeaths);

        SingleKillDeathRatioText.text = LocalizationManager.Instance.GetText("SUCCESS_RATE") + sRatio + "%";
        SingleKillDeathRatioText.font = LocalizationManager.Instance.GetFont();

        // Multi Total Kills
        int mTotalKill = EncryptedPlayerPrefs.GetInt("MultiTotalKills", 0);
        MultiTotalKillText.text = LocalizationManager.Instance.GetText("TOTAL_KILLS") + mTotalKill;
        MultiTotalKillText.font = LocalizationManager.Instance.GetFont();

        // Multi Total Deaths
        int mTotalDeaths = EncryptedPlayerPrefs.GetInt("MultiTotalDeaths", 0);
        MultiTotalDeathsText.text = LocalizationManager.Instance.GetText("TOTAL_DEATHS") + mTotalDeaths;
        MultiTotalDeathsText.font = LocalizationManager.Instance.GetFont();

        // Multi Kill Death Ratio
        int mRatio = 0;

        // Same percentage as the single-player rate, built from the multiplayer totals.
        if (mTotalKill + mTotalDeaths != 0)
            mRatio = (100 * mTotalKill) / (mTotalKill + mTotalDeaths);

        MultiKillDeathRatioText.text = LocalizationManager.Instance.GetText("SUCCESS_RATE") + mRatio + "%";
        MultiKillDeathRatioText.font = LocalizationManager.Instance.GetFont();
    }

    #region Button Callbacks

    public void ButtonHome()
    {
        SceneManager.LoadScene("MainMenu");
        SoundController.instance.PlayButtonClickSound();
    }

    public void ButtonIAP()
    {
        iAPPanel.SetActive(true);
    }

    public void ButtonIAPDone()
    {
        SoundController.instance.PlayButtonClickSound();
        iAPPanel.SetActive(false);
    }

    public void ButtonCategories(int index)
    {
        SoundController.instance.PlayButtonClickSound();

        // Resets every category first, so exactly one is highlighted afterward. categoryImages
        // must be at least as long as catContainers, and each image needs a child named "Text".
        for (int i = 0; i < catContainers.Length; ++i)
        {
            catContainers[i].SetActive(false);
            categoryImages[i].sprite = catNormalSprite;
            categoryImages[i].transform.Find("Text").GetComponent<Text>().color = Color.white;
        }

        catContainers[index].SetActive(true);
        categoryImages[index].sprite = catPressedSprite;
        categoryImages[index].transform.Find("Text").GetComponent<Text>().color = Color.black;
    }

    public void ButtonContainers(int activeIndex)
    {
        // Tab order maps 0 to characters, 1 to bows, 2 to helmets, 3 to armors, 4 to arrows and 5
        // to shields, matching the switch below.
        for (int i = 0; i < containers.Length; ++i)
        {
            containers[i].SetActive(false);
            buttonImages[i].sprite = normalSprites[i];
        }

        GameObject target = containers[activeIndex];
        target.SetActive(true);

        buttonImages[activeIndex].sprite = pressedSprites[activeIndex];

        // A child's position in the container is cast to the enum of that tab, so children must be
        // ordered by enum value.
        for (int i = 0; i < target.transform.childCount; ++i)
        {
            GameObject child = target.transform.GetChild(i).gameObject;
            bool notOwned = false;

            switch (activeIndex)
            {
                case 0:

                    CharacterType cType = (CharacterType)i;

                    if (!InventoryController.instance.OwnedCharacters.Contains(cType))
                    {
                        notOwned = true;
                    }

                    break;
                case 1:

                    BowType bType = (BowType)i;

                    if (!InventoryController.instance.OwnedBows.Contains(bType))
                    {
                        notOwned = true;
                    }

                    break;
                case 2:

                    HelmetType hType = (HelmetType)i;

                    if (!InventoryController.instance.OwnedHelmets.Contains(hType))
                    {
                        notOwned = true;
                    }

                    break;
                case 3:

                    ArmorType aType = (ArmorType)i;

                    if (!InventoryController.instance.OwnedArmors.Contains(aType))
                    {
                        notOwned = true;
                    }

                    break;
                case 4:

                    ArrowType arType = (ArrowType)i;

                    if (!InventoryController.instance.OwnedArrows.Contains(arType))
                    {
                        notOwned = true;
                    }

                    break;
                case 5:

                    ShieldType sType = (ShieldType)i;

                    if (!InventoryController.instance.OwnedShields.Contains(sType))
                    {
                        notOwned = true;
                    }

                    break;
            }

            // Unowned entries get their button disabled and their image dimmed to 20% alpha. Owned
            // entries are not re-enabled here.
            if (notOwned)
            {
                child.GetComponent<Button>().enabled = false;
                child.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);
            }
        }

        SoundController.instance.PlayButtonClickSound();
    }

    /// <summary>
    /// Earth1 uses index 0 of every sprite array, while other characters use fixed offsets: bow,
    /// arrow and sadak at index + 8, armor at index + 7 and helmet at index + 11. For example,
    /// character 1 gives bow sprite 9, armor 8 and helmet 12. The shield is left unchanged.
    /// </summary>
    public void ButtonCharacters(int index)
    {
        if (index == (int)CharacterType.Earth1)
        {
            bowSR.sprite = bowSprites[0];
            arrowSR.sprite = arrowSprites[0];
            sadakSR.sprite = sadakSprites[0];
            armorSR.sprite = armorSprites[0];
            helmetSR.sprite = helmetSprites[0];
        }
        else
        {
            bowSR.sprite = bowSprites[index + 8];
            arrowSR.sprite = arrowSprites[index + 8];
            sadakSR.sprite = sadakSprites[index + 8];
            armorSR.sprite = armorSprites[index + 7];
            helmetSR.sprite = helmetSprites[index + 11];
        }

        InventoryController.instance.SetCurrentCharacter((CharacterType)index);
        SoundController.instance.PlayButtonClickSound();
    }

    public void ButtonBows(int index)
    {
        // Picking any bow but 8 while a non-Earth1 character is worn first switches back to
        // Earth1, which resets the preview to index-0 sprites before the chosen bow is drawn. Bow
        // 8 keeps the current character.
        if (index != 8 && InventoryController.instance.CurrentCharacter != CharacterType.Earth1)
        {
            ButtonCharacters((int)CharacterType.Earth1);
        }

        bowSR.sprite = bowSprites[index];
        arrowSR.sprite = arrowSprites[index];
        sadakSR.sprite = sadakSprites[index];
        InventoryController.instance.SetCurrentBow((BowType)index);
        SoundController.instance.PlayButtonClickSound();
    }

    public void ButtonHelmets(int index)
    {
        // Unlike bows, any helmet choice reverts to Earth1 first.
        if (InventoryController.instance.CurrentCharacter != CharacterType.Earth1)
        {
            ButtonCharacters((int)CharacterType.Earth1);
        }

        helmetSR.sprite = helmetSprites[index];
        InventoryController.instance.SetCurrentHelmet((HelmetType)index);
        SoundController.instance.PlayButtonClickSound();
    }

    public void ButtonArmors(int index)
    {
        // Any armor choice also reverts to Earth1 first.
        if (InventoryController.instance.CurrentCharacter != CharacterType.Earth1)
        {
            ButtonCharacters((int)CharacterType.Earth1);
        }

        armorSR.sprite = armorSprites[index];
        InventoryController.instance.SetCurrentArmor((ArmorType)index);
        SoundController.instance.PlayButtonClickSound();
    }

    public void ButtonArrowPowers(int index)
    {
        InventoryController.instance.SetCurrentArrow((ArrowType)index);
        SoundController.instance.PlayButtonClickSound();

        // Each animation is on exactly when its own arrow type is chosen, so switching types turns
        // the other one off.
        if (index == (int)ArrowType.Flamed)
        {
            arrowFireAnim.SetActive(true);
        }
        else
        {
            arrowFireAnim.SetActive(false);
        }

        if (index == (int)ArrowType.Strong)
        {
            arrowStrongAnim.SetActive(true);
        }
        else
        {
            arrowStrongAnim.SetActive(false);
        }
    }

    /// <summary>
    /// Shields do not touch the character choice.
    /// </summary>
    public void ButtonShields(int index)
    {
        shieldSR.sprite = shieldSprites[index];
        InventoryController.instance.SetCurrentShield((ShieldType)index);
        SoundController.instance.PlayButtonClickSound();
    }

    /// <summary>
    /// Buys one more item slot while fewer than 6 are unlocked, and does nothing, not even a sound,
    /// at 6 or more. When coins fall short, the price converts to diamonds at 250 coins each,
    /// rounded up: 600 coins gives Ceil(2.4) = 3 diamonds, which is shown on the popup button.
    /// </summary>
    public void ItemPlaceAdd(int coin)
    {
        int freeSlots = EncryptedPlayerPrefs.GetInt("ActiveItemsCount", 1);
        Debug.Log("ActiveItemsCount: " + freeSlots);
        if (freeSlots < 6)
        {
            if (CoinRemove(coin))
            {
                SoundController.instance.PlayBuyItemSound();
                ItemPlaceAdded();
            }
            else
            {
                SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();

                diamond4CoinDcnt = Mathf.CeilToInt(coin / 250.0f);

                diamonds4CoinsPopup.SetActive(true);
                diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = string.Empty + diamond4CoinDcnt;
            }
        }
    }

    public void ButtonDiamond4CoinsPopupYes()
    {
        SoundController.instance.PlayButtonClickSound();

        // On success this adds the slot and closes the popup, and otherwise it opens the purchase
        // panel.
        if (DiamondRemove(diamond4CoinDcnt))
        {
            ItemPlaceAdded();

            ButtonDiamond4CoinsPopupCross();
        }
        else
        {
            SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();

            ButtonIAP();
        }
    }

    public void ButtonOwnedItems(int index)
    {
        SoundController.instance.PlayButtonClickSound();

        // Equips the owned item through InventoryController, then redraws every slot from the
        // updated lists.
        InventoryController.instance.SetCurrentItem((ItemType)index);
        SetItemSlots();
    }

    public void ButtonCurrentItems(int index)
    {
        SoundController.instance.PlayButtonClickSound();

        List<ItemType> currentItems = InventoryController.instance.CurrentItems;

        // A click on a filled slot removes its item, while an empty or locked slot index does
        // nothing.
        if (index < currentItems.Count)
        {
            InventoryController.instance.RemoveCurrentItem(currentItems[index]);
            SetItemSlots();
        }
    }

    /// <summary>
    /// Raises the slot count by one and moves the add button along, keeping to the SetItemSlots
    /// rule that slot i owns add button i - 1. From a count of 2, it stores 3, shows slot 3, hides
    /// add button 1 and shows add button 2. From a count of 5 it stores 6 and hides the last add
    /// button.
    /// </summary>
    private void ItemPlaceAdded()
    {
        int freeSlots = EncryptedPlayerPrefs.GetInt("ActiveItemsCount", 1);

        EncryptedPlayerPrefs.SetInt("ActiveItemsCount", freeSlots + 1);

        if (freeSlots < 5)
        {
            currentItemImages[freeSlots + 1].gameObject.SetActive(true);
            itemAddButtons[freeSlots - 1].SetActive(false);
            itemAddButtons[freeSlots].SetActive(true);
        }
        else
        {
            itemAddButtons[4].SetActive(false);
        }

        List<ItemType> ownedItems = InventoryController.instance.OwnedItems;
        List<ItemType> currItems = InventoryController.instance.CurrentItems;

        // Auto-equips the first owned item not yet equipped, and draws its sprite at the position
        // IndexOf reports for it in currItems after SetCurrentItem.
        for (int i = 0; i < ownedItems.Count; ++i)
        {
            if (!currItems.Contains(ownedItems[i]))
            {
                InventoryController.instance.SetCurrentItem(ownedItems[i]);

                int index = currItems.IndexOf(ownedItems[i]);
                currentItemImages[index].sprite = itemSprites[(int)ownedItems[i]];
                break;
            }
        }
    }

    public void ButtonDiamond4CoinsPopupCross()
    {
        diamonds4CoinsPopup.SetActive(false);
    }

    #endregion Button Callbacks

    #region Purchase Methods

    /// <summary>
    /// Deducts n coins only when the balance covers n, and records the amount through
    /// Add2CoinsSpent. Otherwise it returns false and changes nothing. An n of 0 always succeeds.
    /// </summary>
    public bool CoinRemove(int n)
    {
        int cCount = EncryptedPlayerPrefs.GetInt("CoinCount", 0);

        if (cCount >= n)
        {
            cCount -= n;

            EncryptedPlayerPrefs.SetInt("CoinCount", cCount);

            InventoryController.instance.Add2CoinsSpent(n);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same balance check as CoinRemove, but on the diamond count. It plays a spend sound and does
    /// not add to coins spent.
    /// </summary>
    private bool DiamondRemove(int n)
    {
        int dCount = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);

        if (dCount >= n)
        {
            dCount -= n;
            EncryptedPlayerPrefs.SetInt("DiamondCount", dCount);
            SoundController.instance.PlayDiamondSpend(0f);
            return true;
        }

        return false;
    }

    #endregion Purchase Methods
}
