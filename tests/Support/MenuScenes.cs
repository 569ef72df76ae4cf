/*
 * Registers the Profile scene, whose builder fills UIProfile, cuts its current item images to six
 * and its add buttons to five, adds Buttons to the item images and hides both popups.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Unity's part for the Profile scene: UIProfile with blank art, six item slots and five add buttons.</summary>
public static class MenuScenes
{
    public static void RegisterProfile()
    {
        Host.RegisterScene("Profile", () =>
        {
            var profile = new GameObject("Profile").AddComponent<UIProfile>().Fill(20);
            profile.Set("currentItemImages", profile.Get<Image[]>("currentItemImages").Take(6).ToArray());
            profile.Set("itemAddButtons", profile.Get<GameObject[]>("itemAddButtons").Take(5).ToArray());
            // This runs after the trimming, so only the six kept current images, along with the
            // owned ones, get a Button.
            foreach (Image image in profile.Get<Image[]>("ownedItemImages").Concat(profile.Get<Image[]>("currentItemImages")))
                image.gameObject.AddComponent<Button>();
            profile.Get<GameObject>("diamonds4CoinsPopup").Child("Button").Child("Text").AddComponent<Text>();
            profile.Get<GameObject>("diamonds4CoinsPopup").SetActive(false);
            profile.Get<GameObject>("iAPPanel").SetActive(false);
        });
    }
}
