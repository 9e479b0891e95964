using UnityEngine;
using System.Collections.Generic;

public class MaterialManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it is unassigned until this component wakes; the last instance to wake
    /// wins.
    /// </summary>
    public static MaterialManager Instance;

    //materials
    public Material[] tracksPropsShared;

    public Material[] characterSmart;
    public Material[] characterLegs;
    public Material[] characterPink;
    public Material[] characterBike;
    public Material[] characterDivesuit;

    public Material[] bannerVertical;
    public Material[] bannerHorizontal;
    public Material[] bannerPlane;

    //materials reference - non alpha material references
    public List<Material> materialsNonAlpha;
    //materials reference - alpha material references
    public List<Material> materialsAlpha;

    void Awake() {
        Instance = this;
    }

    public Material GetAlphaMaterial(Material materialNonAlpha) {
        //check in overrided sets of materials
        int index = materialsNonAlpha.IndexOf(materialNonAlpha);
        if (index != -1) {
            // Lists are parallel: the alpha version sits at the same index as its opaque material,
            // so both must stay the same order and length.
            return materialsAlpha[index];
        }
        //otherwise, check in base game set
        else {
            // The game's pool is checked only when this component's own lists have no match, so
            // entries here override it.
            if (GameManager.SharedInstance().poolManager) {
                index = GameManager.SharedInstance().poolManager.materialsNonAlpha.IndexOf(materialNonAlpha);
                if (index != -1) {
                    return GameManager.SharedInstance().poolManager.materialsAlpha[index];
                }
            }

            //if there's no alpha element
            return null;
        }
    }
}
