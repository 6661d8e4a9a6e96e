/*
 * A MonoBehaviour component whose Start and Update do nothing.
 */
using DG.Tweening;
using UnityEngine;

public class IngameUI : MonoBehaviour {

    void Start () {
    }

    void Update () {
    }
}
