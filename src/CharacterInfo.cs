/*
 * Holds a character's rig references and stored hand poses, and swaps its skin materials.
 * SetGunPoint writes one of three stored HandLocator poses onto the hand transform. CollectData
 * does the reverse: it copies the hand's current local pose into the locator named by currLocator,
 * so a pose adjusted on the hand can be saved and later replayed by SetGunPoint. SetSkin reads its
 * materials from CharacterManager's characterObject entries.
 */
using UnityEngine;
using EasyEditor;

[System.Serializable]
public class HandLocator {

    /// <summary>
    /// A local position and Euler angles, applied to the hand as localPosition and
    /// localEulerAngles.
    /// </summary>
    public Vector3 HandPosition;
    public Vector3 HandRotation;
}

public class CharacterInfo : MonoBehaviour {

    public enum Locators {

        RifleAim ,
        RifleDown,
        Pistol

    }

    public Transform hand;

    public Transform backHolster;

    public Transform legHolster;

    public Transform cameraTransform;

    [Space(4)]
    //arm transform for rifle animation.
    public HandLocator rifleAim;
    public HandLocator rifleDown;

    //locator for pistol.
    public HandLocator pistolLocator;

    public Locators currLocator;

    [Space(4)]

    public SkinnedMeshRenderer bodyRenderer;
    public SkinnedMeshRenderer beardRenderer;

    public void SetGunPoint(bool _aim, bool rifle)
    {
        // Any non-rifle call uses the pistol pose, whatever _aim is.
        if (! rifle)
        {
            hand.localPosition = pistolLocator.HandPosition;
            hand.localEulerAngles = pistolLocator.HandRotation;

        }
        else {

            hand.localPosition = _aim ? rifleAim.HandPosition : rifleDown.HandPosition;

            hand.localEulerAngles = _aim ? rifleAim.HandRotation : rifleDown.HandRotation;

        }
    }

    [Inspector]
    public void CollectData() {

        // currLocator picks which stored pose receives the hand's present local transform.
        switch (currLocator) {

            case Locators.RifleAim: {
                    rifleAim.HandPosition = hand.localPosition;
                    rifleAim.HandRotation = hand.localEulerAngles;
                    break;
                }

            case Locators.RifleDown: {
                    rifleDown.HandPosition = hand.localPosition;
                    rifleDown.HandRotation = hand.localEulerAngles;
                    break;
                }

            case Locators.Pistol:
                {
                    pistolLocator.HandPosition = hand.localPosition;
                    pistolLocator.HandRotation = hand.localEulerAngles;
                    break;
                }
        }

    }

    public void SetSkin(int Index, int bodyMat, int beardMat) {

        //set Body Material
        bodyRenderer.material = CharacterManager.GetInstance().characterObject[Index].materials[bodyMat].bodyMat;

        // beardMat only gates this block; the material used is the beardMat field of the entry
        // chosen by bodyMat.
        if (beardMat > -1) {

            // Renderer.materials hands back an array copy, so slot 1 is changed in a local array
            // and the whole array is assigned back. With a single material, that material is
            // replaced instead.
            if (beardRenderer != null && beardRenderer.materials.Length > 1)
            {
                Material[] beardMaterials = beardRenderer.materials;
                beardMaterials[1] = CharacterManager.GetInstance().characterObject[Index].materials[bodyMat].beardMat;
                beardRenderer.materials = beardMaterials;
            }
            else if (beardRenderer != null)
                beardRenderer.material = CharacterManager.GetInstance().characterObject[Index].materials[bodyMat].beardMat;
        }

    }

    public void Enable(bool enable) {
        gameObject.SetActive(enable);
    }
}
