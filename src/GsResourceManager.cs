/*
 * Loads icon sprites from Resources once, in Awake, into seven dictionaries keyed by sprite name.
 * Each loader loads a whole folder, and some add single named sprites as well. All loaders reuse
 * the sprites field as scratch. Dictionary.Add throws on a duplicate key, so each sprite name may
 * appear only once in its dictionary, extras included.
 */
using UnityEngine;
using System.Collections.Generic;

public class GsResourceManager : Singleton<GsResourceManager> {

    private Sprite[] sprites;

    public Dictionary<string, Sprite> IconArms = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> IconFlags = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> IconBoats = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> IconSeas = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> IconGirl = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> IconFragment = new Dictionary<string, Sprite>();

    public Dictionary<string, Sprite> IconTitle = new Dictionary<string, Sprite>();

	void Awake () {

        LoadArmSprite();
        LoadFlagSprite();
        LoadBoatSprite();
        LoadSeaSprite();
        LoadGirlSprite();
        LoadFragmentSprite();
        LoadTitleSprite();
	
	}

    public void LoadArmSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/ArmSprites");
        foreach (Sprite item in sprites)
        {
            // A sprite whose name repeats inside the folder throws here and stops the remaining
            // loaders in Awake.
            IconArms.Add(item.name, item);
        }

        // Resources.Load returns null for a missing path, and reading name would then throw, so
        // these four assets must exist.
        Sprite sprite1 = Resources.Load<Sprite>("Icon/pic_9000");
        IconArms.Add(sprite1.name, sprite1);
        Sprite sprite2 = Resources.Load<Sprite>("Icon/pic_9001");
        IconArms.Add(sprite2.name, sprite2);
        Sprite sprite3 = Resources.Load<Sprite>("Icon/pic_9002");
        IconArms.Add(sprite3.name, sprite3);
        Sprite sprite4 = Resources.Load<Sprite>("Icon/pic_9003");
        IconArms.Add(sprite4.name, sprite4);
    }
    public void LoadFlagSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/FlagSprites");
        foreach (Sprite item in sprites)
        {
            IconFlags.Add(item.name, item);
        }
        // Both extras must exist and must not share a name with a sprite in FlagSprites.
        Sprite flagpir = Resources.Load<Sprite>("Icon/pirflag_0");
        Sprite flagmer = Resources.Load<Sprite>("Icon/merchantShip");

        IconFlags.Add(flagpir.name, flagpir);
        IconFlags.Add(flagmer.name, flagmer);
    }

    public void LoadBoatSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/BoatSprites");
        foreach (Sprite item in sprites)
        {
            IconBoats.Add(item.name, item);
        }
        // Each extra must exist and must not share a name with any sprite already loaded from
        // BoatSprites.
        Sprite boatcomm4 = Resources.Load<Sprite>("Icon/10057");
        IconBoats.Add(boatcomm4.name, boatcomm4);
        Sprite boatcomm5 = Resources.Load<Sprite>("Icon/20012");
        IconBoats.Add(boatcomm5.name, boatcomm5);
    }

    public void LoadSeaSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/SeaSprites");
        foreach (Sprite item in sprites)
        {
            IconSeas.Add(item.name, item);
        }
    }

    public void LoadGirlSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/Girl");
        foreach (Sprite item in sprites)
        {
            IconGirl.Add(item.name, item);
        }
    }

    public void LoadFragmentSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/FragmentIcon");
        foreach (Sprite item in sprites)
        {
            IconFragment.Add(item.name, item);
        }

    }

    public void LoadTitleSprite()
    {
        sprites = Resources.LoadAll<Sprite>("Icon/TitleIcon");
        foreach (Sprite item in sprites)
        {
            IconTitle.Add(item.name, item);
        }
    }

    public override void OnSubDiscard()
    {
        // Clears and drops the dictionaries; a lookup through a nulled one after discard would
        // throw.
        IconArms.Clear();
        IconArms = null;

        IconFlags.Clear();
        IconFlags = null;

        IconBoats.Clear();
        IconBoats = null;

        IconSeas.Clear();
        IconSeas = null;
        IconGirl.Clear();
		IconFragment.Clear ();


    }
}
