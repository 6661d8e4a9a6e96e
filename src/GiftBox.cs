/*
 * Switches a gift reward between two looks. Show displays only the closed gift sprite. OnClick
 * hides the gift, then activates and plays the effect and gold animators.
 */
using DG.Tweening;
using UnityEngine;

public class GiftBox : MonoBehaviour {

    public tk2dSpriteAnimator fxAnim;
    public tk2dSpriteAnimator goldAnim;
    public GameObject giftSprite;

    void Start () {
    }

    void Update () {
    }

    public void Show()
    {
        giftSprite.SetActive(true);
        fxAnim.gameObject.SetActive(false);
        goldAnim.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        giftSprite.SetActive(false);
        fxAnim.gameObject.SetActive(true);
        fxAnim.Play();
        goldAnim.gameObject.SetActive(true);
        goldAnim.Play();
    }
}
