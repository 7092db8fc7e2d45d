/*
 * Turns the check object on after every id-based Init (including a repeated one) and off after
 * Clear; Init(Sprite) leaves it unchanged.
 */
using UnityEngine;
using Facebook.Unity;

public class PlayerAvatarWithCheck : PlayerAvatar
{
    [Header("Check Objects")]
    public GameObject check;

    public override void Init(string facebookId, int width, int height)
    {
        base.Init(facebookId, width, height);

        check.SetActive(true);
    }

    public override void Clear()
    {
        base.Clear();

        check.SetActive(false);
    }
}
