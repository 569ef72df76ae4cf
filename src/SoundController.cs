/*
 * Plays the game's sound effects from one object that persists across scenes: each public Play
 * method picks a clip and hands it, with an optional delay, to one of four coroutines, each bound
 * to its own AudioSource. Every coroutine reads the SFXOn preference, waits the given number of
 * seconds, then plays the clip as a one-shot only if that setting was 1. Separate sources give
 * arrow throws, cheer clips and end-of-match music their own volume, and let the end-of-match
 * source be stopped on its own.
 */
using System.Collections;
using UnityEngine;

public class SoundController : SingletonBehaviour<SoundController>
{
    /// <summary>
    /// General effects go to source; each of the other three sources serves one group of Play
    /// methods, so its volume set in Start and StopVictoryDefeatSound apply to that group alone.
    /// </summary>
    [SerializeField]
    private AudioSource source, sourceYayGerme, victoryDefeat, sourceArrowThrow;
    /// <summary>
    /// Each clip is used by exactly one Play method, except hitBody/hitBody2 and hitLeg/hitLeg2,
    /// which are picked between at random.
    /// </summary>
    [SerializeField]
    private AudioClip buttonClick, yayGerme1, yayGerme2, yayGerme3, yayGerme4, arrowThrow, arrowThrowFlamed, arrowThrowStrong, arrowPenetrate, arrowFireSound, arrowCrack, hitHead, hitBody, hitBody2, hitLeg, hitLeg2, hitHeadSaman, hitBodySaman, hitLegSaman, disappearSaman, helmetDown, deathEnemy, deathPlayer, bloodSquirt, potionShatter, coinCaseSound, buyItem, couldNotBuyItem, shieldSound, victory, campaignVictory, defeat, campaignDefeat, countDown, diamondSpend, diamondBuy, mapCollectCoin, dragonFlame, dragonHeadshot, dragonDeath, batFly, batHit, batBite;

    /// <summary>
    /// Start keeps the object alive across scene loads and overwrites whatever volumes the
    /// inspector set on the four sources, so inspector volume values don't survive into play.
    /// </summary>
    void Start()   
    {
        DontDestroyOnLoad(gameObject);
        // The chained assignment gives the general, arrow-throw and victory/defeat sources 0.7,
        // while cheer clips play quieter at 0.55.
        source.volume = sourceArrowThrow.volume = victoryDefeat.volume = 0.7f;
        sourceYayGerme.volume = 0.55f;
    }
    /// <summary>
    /// Every Play method takes a delay in seconds, default 0, and starts a separate coroutine, so
    /// repeated calls play overlapping copies through PlayOneShot rather than restarting one sound.
    /// </summary>
    public void PlayButtonClickSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(buttonClick, waitTime));
    }
    public void PlayYayGerme1Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme1, waitTime));
    }
    public void PlayYayGerme2Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme2, waitTime));
    }
    public void PlayYayGerme3Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme3, waitTime));
    }
    public void PlayYayGerme4Sound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundGerme(yayGerme4, waitTime));
    }
    public void PlayArrowThrowSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundArrowThrow(arrowThrow, waitTime));
    }
    public void PlayArrowThrowFlamedSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundArrowThrow(arrowThrowFlamed, waitTime));
    }
    public void PlayArrowThrowStrongSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundArrowThrow(arrowThrowStrong, waitTime));
    }
    public void PlayArrowPenetrateSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(arrowPenetrate, waitTime));
    }
    public void PlayArrowFireIdleSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(arrowFireSound, waitTime));
    }
    public void PlayArrowCrackSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(arrowCrack, waitTime));
    }
    public void PlayHitHeadSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(hitHead, waitTime));
    }
    public void PlayHitBodySound(float waitTime = 0f)
    {
        // Random.value lies between 0 and 1, so each body-hit clip is chosen about half the time;
        // a value of 0.5 or more picks hitBody2.
        if (Random.value < 0.5f)
            StartCoroutine(_PlaySound(hitBody, waitTime));
        else
            StartCoroutine(_PlaySound(hitBody2, waitTime));
    }
    public void PlayHitLegSound(float waitTime = 0f)
    {
        if (Random.value < 0.5f)
            StartCoroutine(_PlaySound(hitLeg, waitTime));
        else
            StartCoroutine(_PlaySound(hitLeg2, waitTime));
    }
    public void PlayHitHeadSamanSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(hitHeadSaman, waitTime));
    }
    public void PlayHitBodySamanSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(hitBodySaman, waitTime));
    }
    public void PlayHitLegSamanSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(hitLegSaman, waitTime));
    }
    public void PlayDisappearSamanSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(disappearSaman, waitTime));
    } 
    public void PlayHelmetDownSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(helmetDown, waitTime));
    }
    public void PlayDeathEnemySound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(deathEnemy, waitTime));
    }
    public void PlayDeathPlayerSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(deathPlayer, waitTime));
    }
    public void PlayBloodSquirtSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(bloodSquirt, waitTime));
    }
    public void PlayPotionShatterSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(potionShatter, waitTime));
    }
    public void PlayCoinCaseHitSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(coinCaseSound, waitTime));
    }
    public void PlayBuyItemSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(buyItem, waitTime));
    }
    public void PlayDiamondBuy(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(diamondBuy, waitTime));
    }
    public void PlayDiamondSpend(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(diamondSpend, waitTime));
    }
    public void PlayMapCollectCoin(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(mapCollectCoin, waitTime));
    }
    public void PlayNotHaveEnoughCoin4ItemSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(couldNotBuyItem, waitTime));
    }
    public void PlayShieldActiveSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(shieldSound, waitTime));
    }
    public void PlayCountDownSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(countDown, waitTime));
    }
    /// <summary>
    /// Win and loss clips, for both normal and campaign play, all share the victoryDefeat source,
    /// so StopVictoryDefeatSound cuts any of them.
    /// </summary>
    public void PlayVictorySound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(victory, waitTime));
    }
    public void PlayCampaignVictorySound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(campaignVictory, waitTime));
    }
    public void PlayDefeatSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(defeat, waitTime));
    }
    public void PlayCampaignDefeatSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySoundVictory(campaignDefeat, waitTime));
    }

    public void PlayDragonFlameSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(dragonFlame, waitTime));
    }
    public void PlayDragonHeadshotSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(dragonHeadshot, waitTime));
    }
    public void PlayDragonDeathSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(dragonDeath, waitTime));
    }
    public void PlayBatFlySound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(batFly, waitTime));
    }
    public void PlayBatHitSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(batHit, waitTime));
    }
    public void PlayBatBiteSound(float waitTime = 0f)
    {
        StartCoroutine(_PlaySound(batBite, waitTime));
    }

    /// <summary>
    /// The coroutine runs on this component, so a delayed sound still pending when the object is
    /// disabled or destroyed never plays.
    /// </summary>
    IEnumerator _PlaySound(AudioClip clip, float waitTime)
    {
        // SFXOn is read before the wait, so a sound scheduled while effects were on still plays if
        // they are switched off during the delay, and one scheduled while off stays silent if they
        // are switched on.
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        if (sfxOn == 1)
            source.PlayOneShot(clip);
    }
    /// <summary>
    /// Same flow as _PlaySound, but on the arrow-throw source so throws keep their own volume.
    /// </summary>
    IEnumerator _PlaySoundArrowThrow(AudioClip clip, float waitTime)
    {
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        if (sfxOn == 1)
            sourceArrowThrow.PlayOneShot(clip);
    }
    IEnumerator _PlaySoundGerme(AudioClip clip, float waitTime)
    {
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        // Cheer clips don't stack: if sourceYayGerme reports it is still playing when the delay
        // ends, the new clip is dropped, not queued.
        if (sfxOn == 1 && !sourceYayGerme.isPlaying)
            sourceYayGerme.PlayOneShot(clip);
    }
    IEnumerator _PlaySoundVictory(AudioClip clip, float waitTime)
    {
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        yield return new WaitForSeconds(waitTime);
        if (sfxOn == 1)
            victoryDefeat.PlayOneShot(clip);
    }

    /// <summary>
    /// Stops only the victoryDefeat source; effect, arrow and cheer sources keep playing.
    /// </summary>
    public void StopVictoryDefeatSound()
    {
        victoryDefeat.Stop();
    }
}
