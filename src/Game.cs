/*
 * Awake builds every table, pool and piece of starting state that Game uses, before any game state
 * runs. It reads the saved graphics, keyboard and volume settings first, because the return
 * prompt, the keyboard map choice and the final ChangeSprites call use those values. It then
 * builds the data in dependency order. Tiles index into the palette. The sold-item index lists
 * scan the finished item catalogue. AddItem runs only after the inventory slots exist. LoadBodies
 * runs only after both body arrays are filled. It finishes by pointing m_currentState at the
 * loader entry of the state table and filling the quote pools.
 */
using System;
using System.Collections.Generic;
using PcgRandom;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Unity calls Awake once when the component loads and before its first Update, so the state
    /// table and the loader state it selects at the end are ready before any state update runs.
    /// </summary>
    private void Awake()
    {
        // GetInt returns the given default of 0 when the key has never been saved, so a first run
        // uses graphics set 0 and keyboard map 0.
        m_graphicsIdx = PlayerPrefs.GetInt(PrefGraphics, 0);
        m_keyboardIdx = PlayerPrefs.GetInt(PrefKeyboard, 0);

        // Both volumes fall back to 1f, full volume, when no value has been saved.
        fxBreathing.volume = PlayerPrefs.GetFloat(PrefSfxVolume, 1f);
        bgmAmbient.volume = PlayerPrefs.GetFloat(PrefAmbientVolume, 1f);
        // The UI source has no saved setting of its own. It copies the effects volume, so it must
        // come after that volume is read from PlayerPrefs.
        uiFx.volume = fxBreathing.volume;

        // Each entry binds an action to a key and an int, and the int separates actions that share
        // a key. For example, W with 0 is Forward and W with 1 is PitchDown, and Tab with 0, 1 and
        // 2 gives AnchorLine, NextReel and PrevReel. Many actions have several entries, across
        // letter keys, keypad, arrows and H/J/K/L. Any of those keys with the matching int reaches
        // the same action. Modifier is bound to KeyCode.None in this map.
        m_qwertyMap = new []
        {
            new KeyMap(ActionId.Forward, KeyCode.W, 0),
            new KeyMap(ActionId.Backward, KeyCode.S, 0),
            new KeyMap(ActionId.YawLeft, KeyCode.A, 0),
            new KeyMap(ActionId.YawRight, KeyCode.D, 0),
            new KeyMap(ActionId.Ascend, KeyCode.R, 0),
            new KeyMap(ActionId.Descend, KeyCode.F, 0),
            new KeyMap(ActionId.TakeOrSearch, KeyCode.Space, 0),
            new KeyMap(ActionId.AnchorLine, KeyCode.Tab, 0),
            new KeyMap(ActionId.ToggleLight, KeyCode.T, 0),
            new KeyMap(ActionId.ToggleBreath, KeyCode.B, 0),
            new KeyMap(ActionId.Modifier, KeyCode.None, 0),
            new KeyMap(ActionId.ShowEquipment, KeyCode.G, 0),

            new KeyMap(ActionId.PitchDown, KeyCode.W, 1),
            new KeyMap(ActionId.PitchUp, KeyCode.S, 1),
            new KeyMap(ActionId.RollLeft, KeyCode.A, 1),
            new KeyMap(ActionId.RollRight, KeyCode.D, 1),
            new KeyMap(ActionId.FollowLine, KeyCode.R, 1),
            new KeyMap(ActionId.Hover, KeyCode.Z, 0),
            new KeyMap(ActionId.CutLine, KeyCode.C, 0),
            new KeyMap(ActionId.NextReel, KeyCode.Tab, 1),
            new KeyMap(ActionId.NextLight, KeyCode.T, 1),
            new KeyMap(ActionId.NextTank, KeyCode.B, 1),
            new KeyMap(ActionId.ToggleKanjiHelp, KeyCode.Slash, 1),
            new KeyMap(ActionId.ShowGameMenu, KeyCode.Escape, 0),

            new KeyMap(ActionId.PrevLight, KeyCode.T, 2),
            new KeyMap(ActionId.PrevTank, KeyCode.B, 2),
            new KeyMap(ActionId.PrevReel, KeyCode.Tab, 2),
            new KeyMap(ActionId.ShowControlsMenu, KeyCode.BackQuote, 0),

            new KeyMap(ActionId.TakeOrSearch, KeyCode.Backspace, 0),
            new KeyMap(ActionId.PrevReel, KeyCode.Tab, 4),
            new KeyMap(ActionId.PrevLight, KeyCode.T, 4),
            new KeyMap(ActionId.PrevTank, KeyCode.B, 4),

            new KeyMap(ActionId.ToggleKanjiHelp, KeyCode.F1, 0),

            new KeyMap(ActionId.Forward, KeyCode.Keypad8, 0),
            new KeyMap(ActionId.Backward, KeyCode.Keypad2, 0),
            new KeyMap(ActionId.YawLeft, KeyCode.Keypad4, 0),
            new KeyMap(ActionId.YawRight, KeyCode.Keypad6, 0),
            new KeyMap(ActionId.Ascend, KeyCode.KeypadPlus, 0),
            new KeyMap(ActionId.Descend, KeyCode.KeypadMinus, 0),
            new KeyMap(ActionId.TakeOrSearch, KeyCode.KeypadEnter, 0),
            new KeyMap(ActionId.AnchorLine, KeyCode.Keypad0, 0),
            new KeyMap(ActionId.ToggleLight, KeyCode.KeypadDivide, 0),
            new KeyMap(ActionId.ToggleBreath, KeyCode.KeypadMultiply, 0),
            new KeyMap(ActionId.ShowEquipment, KeyCode.KeypadEquals, 0),
            new KeyMap(ActionId.PitchDown, KeyCode.Keypad8, 1),
            new KeyMap(ActionId.PitchUp, KeyCode.Keypad2, 1),
            new KeyMap(ActionId.RollLeft, KeyCode.Keypad4, 1),
            new KeyMap(ActionId.RollRight, KeyCode.Keypad6, 1),
            new KeyMap(ActionId.FollowLine, KeyCode.KeypadPlus, 1),
            new KeyMap(ActionId.Hover, KeyCode.Keypad5, 0),
            new KeyMap(ActionId.CutLine, KeyCode.KeypadPeriod, 0),
            new KeyMap(ActionId.NextReel, KeyCode.Keypad0, 1),
            new KeyMap(ActionId.NextLight, KeyCode.KeypadDivide, 1),
            new KeyMap(ActionId.NextTank, KeyCode.KeypadMultiply, 1),
            new KeyMap(ActionId.PrevReel, KeyCode.Keypad0, 4),
            new KeyMap(ActionId.PrevLight, KeyCode.KeypadDivide, 4),
            new KeyMap(ActionId.PrevTank, KeyCode.KeypadMultiply, 4),

            new KeyMap(ActionId.Forward, KeyCode.UpArrow, 0),
            new KeyMap(ActionId.Backward, KeyCode.DownArrow, 0),
            new KeyMap(ActionId.YawLeft, KeyCode.LeftArrow, 0),
            new KeyMap(ActionId.YawRight, KeyCode.RightArrow, 0),
            new KeyMap(ActionId.PitchDown, KeyCode.UpArrow, 1),
            new KeyMap(ActionId.PitchUp, KeyCode.DownArrow, 1),
            new KeyMap(ActionId.RollLeft, KeyCode.LeftArrow, 1),
            new KeyMap(ActionId.RollRight, KeyCode.RightArrow, 1),

            new KeyMap(ActionId.ShowEquipment, KeyCode.I, 0),
            new KeyMap(ActionId.Forward, KeyCode.K, 0),
            new KeyMap(ActionId.Backward, KeyCode.J, 0),
            new KeyMap(ActionId.YawLeft, KeyCode.H, 0),
            new KeyMap(ActionId.YawRight, KeyCode.L, 0),
            new KeyMap(ActionId.PitchDown, KeyCode.K, 1),
            new KeyMap(ActionId.PitchUp, KeyCode.J, 1),
            new KeyMap(ActionId.RollLeft, KeyCode.H, 1),
            new KeyMap(ActionId.RollRight, KeyCode.L, 1),
        };

        // The joystick map reuses the keyboard's action layout on button codes. Buttons 4 to 15
        // carry the first set of actions with 0 and the second set with 8, where the keyboard uses
        // 1. PrevLight, PrevTank and PrevReel are bound to KeyCode.None.
        m_ps3Map = new []
        {
            new KeyMap(ActionId.Forward, KeyCode.JoystickButton4, 0),
            new KeyMap(ActionId.Backward, KeyCode.JoystickButton6, 0),
            new KeyMap(ActionId.YawLeft, KeyCode.JoystickButton7, 0),
            new KeyMap(ActionId.YawRight, KeyCode.JoystickButton5, 0),
            new KeyMap(ActionId.Ascend, KeyCode.JoystickButton10, 0),
            new KeyMap(ActionId.Descend, KeyCode.JoystickButton8, 0),
            new KeyMap(ActionId.TakeOrSearch, KeyCode.JoystickButton14, 0),
            new KeyMap(ActionId.AnchorLine, KeyCode.JoystickButton12, 0),
            new KeyMap(ActionId.ToggleLight, KeyCode.JoystickButton15, 0),
            new KeyMap(ActionId.ToggleBreath, KeyCode.JoystickButton13, 0),
            new KeyMap(ActionId.Modifier, KeyCode.JoystickButton11, 0),
            new KeyMap(ActionId.ShowEquipment, KeyCode.JoystickButton9, 0),

            new KeyMap(ActionId.PitchDown, KeyCode.JoystickButton4, 8),
            new KeyMap(ActionId.PitchUp, KeyCode.JoystickButton6, 8),
            new KeyMap(ActionId.RollLeft, KeyCode.JoystickButton7, 8),
            new KeyMap(ActionId.RollRight, KeyCode.JoystickButton5, 8),
            new KeyMap(ActionId.FollowLine, KeyCode.JoystickButton10, 8),
            new KeyMap(ActionId.Hover, KeyCode.JoystickButton8, 8),
            new KeyMap(ActionId.CutLine, KeyCode.JoystickButton14, 8),
            new KeyMap(ActionId.NextReel, KeyCode.JoystickButton12, 8),
            new KeyMap(ActionId.NextLight, KeyCode.JoystickButton15, 8),
            new KeyMap(ActionId.NextTank, KeyCode.JoystickButton13, 8),

            new KeyMap(ActionId.ToggleKanjiHelp, KeyCode.JoystickButton0, 0), // select
            new KeyMap(ActionId.ShowGameMenu, KeyCode.JoystickButton16, 0), // home

            // no mapping
            new KeyMap(ActionId.PrevLight, KeyCode.None, 0),
            new KeyMap(ActionId.PrevTank, KeyCode.None, 0),
            new KeyMap(ActionId.PrevReel, KeyCode.None, 0),
            new KeyMap(ActionId.ShowControlsMenu, KeyCode.JoystickButton3, 0), // start button
        };

        // The array has exactly one entry, so m_qwertyMap is the only keyboard map that can be
        // selected.
        m_keyboardMaps = new [] { m_qwertyMap };
        // The saved keyboard index must be a valid index into this one-entry array, so 0 is the
        // only value that resolves. Any other stored value throws IndexOutOfRangeException here.
        m_keyboardMap = m_keyboardMaps[m_keyboardIdx];
        // The joystick map is assigned directly and does not depend on any saved setting.
        m_joystickMap = m_ps3Map;

        // The prompt shows whichever key sits at position ReturnKeyIdx in the active keyboard
        // map. Reordering entries in m_qwertyMap changes which key this text names.
        optionsReturnText.text = string.Format("Press {0} to return.", m_keyboardMap[ReturnKeyIdx].code);

        // The tile table refers to these nine colours by position, so reordering them changes the
        // colours of existing tiles. Index 0 is used only by the first tile entry. Components
        // written as n/255f turn byte-style values into Unity's 0 to 1 range: 191/255f is about
        // 0.749.
        m_palette = new []
        {
            new Color(1f, 0f, 1f),
            new Color(0.5f, 0.5f, 0.5f),
            new Color(1f, 1f, 1f),
            new Color(191/255f, 145/255f, 0f),
            new Color(0f, 18/255f, 115/255f),
            new Color(5/255f, 94/255f, 55/255f),
            new Color(0.2f, 0.2f, 0.2f),
            new Color(0.25f, 0f, 0.5f),
            new Color(19/255f, 46/255f, 191/255f),
        };

        // Each Tile takes an int, six int-and-colour pairs and a TileFlags set. The first three
        // pairs and the last three are often set apart. For example, the second entry uses 3 with
        // palette 1 for the first three pairs and 1 with palette 1 for the last three. Several
        // entries differ from their neighbour only in those pair values or in flags such as
        // BecomesSilted and CausesSilt, so edits must keep the argument order exactly.
        m_tiles = new []
        {
            // empty
            new Tile(0, 0, m_palette[0], 0, m_palette[0], 0, m_palette[0], 0, m_palette[0], 0, m_palette[0], 0, m_palette[0], TileFlags.None),

            // blocked
            new Tile(1, 3, m_palette[1], 3, m_palette[1], 3, m_palette[1], 1, m_palette[1], 1, m_palette[1], 1, m_palette[1], TileFlags.ForceVisibility | TileFlags.BlocksVision | TileFlags.CausesSilt | TileFlags.BecomesSilted),

            // water
            new Tile(2, 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.CanMove | TileFlags.BecomesSilted),

            // silted blocked
            new Tile(3, 3, m_palette[1], 3, m_palette[1], 4, m_palette[5], 62, m_palette[4], 1, m_palette[1], 4, m_palette[5], TileFlags.ForceVisibility | TileFlags.BlocksVision),

            // bubbles
            new Tile(4, 5, m_palette[8], 5, m_palette[8], 5, m_palette[8], 5, m_palette[8], 5, m_palette[8], 5, m_palette[8], TileFlags.CanMove),

            // silted water
            new Tile(5, 6, m_palette[4], 6, m_palette[4], 6, m_palette[4], 63, m_palette[4], 63, m_palette[4], 63, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove),

            new Tile(6, 15, m_palette[1], 15, m_palette[1], 15, m_palette[1], 1, m_palette[1], 1, m_palette[1], 1, m_palette[1], TileFlags.ForceVisibility),

            new Tile(7, 3, m_palette[1], 3, m_palette[1], 16, m_palette[1], 62, m_palette[4], 1, m_palette[1], 16, m_palette[1], TileFlags.ForceVisibility | TileFlags.BlocksVision),

            new Tile(8, 14, m_palette[2], 14, m_palette[2], 14, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(9, 18, m_palette[1], 5, m_palette[8], 5, m_palette[8], 18, m_palette[1], 5, m_palette[8], 5, m_palette[8], TileFlags.CanMove),
            new Tile(10, 20, m_palette[2], 20, m_palette[2], 20, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(11, 19, m_palette[2], 19, m_palette[2], 19, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(12, 21, m_palette[2], 21, m_palette[2], 21, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(13, 24, m_palette[2], 24, m_palette[2], 24, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(14, 25, m_palette[2], 25, m_palette[2], 25, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(15, 26, m_palette[2], 26, m_palette[2], 26, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(16, 27, m_palette[2], 27, m_palette[2], 27, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(17, 32, m_palette[2], 32, m_palette[2], 32, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
            new Tile(18, 34, m_palette[2], 34, m_palette[2], 34, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
            new Tile(17, 36, m_palette[2], 36, m_palette[2], 36, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
            new Tile(20, 43, m_palette[4], 43, m_palette[4], 43, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BecomesSilted),
            new Tile(21, 44, m_palette[4], 44, m_palette[4], 44, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BecomesSilted),
            new Tile(22, 45, m_palette[4], 45, m_palette[4], 45, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BecomesSilted),
            new Tile(23, 46, m_palette[4], 46, m_palette[4], 46, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BecomesSilted),
            new Tile(24, 47, m_palette[4], 47, m_palette[4], 47, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BecomesSilted),
            new Tile(25, 48, m_palette[4], 48, m_palette[4], 48, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BecomesSilted),
            new Tile(26, 49, m_palette[2], 49, m_palette[2], 49, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
            new Tile(27, 51, m_palette[2], 51, m_palette[2], 51, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
            new Tile(28, 53, m_palette[4], 53, m_palette[4], 53, m_palette[4], 2, m_palette[4], 2, m_palette[4], 2, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(29, 56, m_palette[1], 56, m_palette[1], 56, m_palette[1], 17, m_palette[1], 17, m_palette[1], 17, m_palette[1], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(30, 57, m_palette[1], 57, m_palette[1], 57, m_palette[1], 17, m_palette[1], 17, m_palette[1], 17, m_palette[1], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(31, 58, m_palette[2], 58, m_palette[2], 58, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(32, 59, m_palette[4], 59, m_palette[4], 59, m_palette[4], 63, m_palette[4], 63, m_palette[4], 63, m_palette[4], TileFlags.CanMove),
            new Tile(33, 60, m_palette[2], 60, m_palette[2], 60, m_palette[2], 17, m_palette[2], 17, m_palette[2], 17, m_palette[2], TileFlags.ForceVisibility | TileFlags.CanMove),
            new Tile(34, 3, m_palette[4], 3, m_palette[4], 3, m_palette[4], 62, m_palette[4], 62, m_palette[4], 62, m_palette[4], TileFlags.ForceVisibility | TileFlags.BlocksVision | TileFlags.CausesSilt | TileFlags.BecomesSilted),
            new Tile(35, 66, m_palette[2], 66, m_palette[2], 66, m_palette[2], 1, m_palette[2], 1, m_palette[2], 1, m_palette[2], TileFlags.ForceVisibility),
            new Tile(36, 65, m_palette[4], 65, m_palette[4], 65, m_palette[4], 63, m_palette[4], 63, m_palette[4], 63, m_palette[4], TileFlags.ForceVisibility | TileFlags.CanMove | TileFlags.BlocksVision | TileFlags.BecomesSilted),
            new Tile(37, 61, m_palette[1], 61, m_palette[1], 61, m_palette[1], 1, m_palette[1], 1, m_palette[1], 1, m_palette[1], TileFlags.ForceVisibility),
            new Tile(38, 3, m_palette[1], 3, m_palette[1], 67, m_palette[3], 62, m_palette[4], 1, m_palette[1], 67, m_palette[3], TileFlags.ForceVisibility | TileFlags.BlocksVision),
            new Tile(39, 68, m_palette[2], 68, m_palette[2], 68, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
            new Tile(40, 70, m_palette[2], 70, m_palette[2], 70, m_palette[2], 41, m_palette[2], 41, m_palette[2], 41, m_palette[2], TileFlags.ForceVisibility),
        };

        // The map is a cube of MapSize cells on every side, so the number of MapCell objects grows
        // with the cube of MapSize.
        m_map = new MapCell[MapSize, MapSize, MapSize];
        for (var x = 0; x < MapSize; ++x)
        {
            for (var y = 0; y < MapSize; ++y)
            {
                for (var z = 0; z < MapSize; ++z)
                {
                    // Every cell is allocated up front with both arguments 0, so no entry in m_map
                    // is left null before the loader runs.
                    m_map[x, y, z] = new MapCell(0, 0);
                }
            }
        }

        // All map tiles and line sprites are parented under this one "Map" transform, so moving or
        // disabling it affects them together.
        m_mapTrans = new GameObject("Map").transform;
        var pos = new Vector3();
        m_mapRenderers = new SpriteRenderer[MapSize, MapSize, MapSize];
        for (var x = 0; x < MapSize; ++x)
        {
            // Array indices map to world axes in swapped order. The first index becomes world z
            // and the last becomes world x. For example, m_mapRenderers[1, 2, 3] is placed at
            // world (3, 2, 1).
            pos.z = x;
            for (var y = 0; y < MapSize; ++y)
            {
                pos.y = y;
                for (var z = 0; z < MapSize; ++z)
                {
                    pos.x = z;
                    // Instantiate returns Object, hence the cast. Each SpriteRenderer is fetched
                    // once and stored in m_mapRenderers, which uses the same [x, y, z] indexing as
                    // m_map.
                    var mc = (GameObject) Instantiate(tilePrefab, pos, Quaternion.identity);
                    mc.transform.parent = m_mapTrans;
                    var sr = mc.GetComponent<SpriteRenderer>();
                    m_mapRenderers[x, y, z] = sr;
                    // Every tile object starts inactive, so nothing is drawn until other code
                    // enables the renderers it needs.
                    mc.SetActive(false);
                }
            }
        }

        // Only the slices with first index 0 and 1 get the "Lit Terrain" layer. By the axis swap
        // above, those are the tiles placed at world z 0 and z 1.
        var layer = LayerMask.NameToLayer("Lit Terrain");
        for (var x = 0; x < 2; ++x)
        {
            for (var y = 0; y < MapSize; ++y)
            {
                for (var z = 0; z < MapSize; ++z)
                {
                    m_mapRenderers[x, y, z].gameObject.layer = layer;
                }
            }
        }

        // The line pool has a fixed 2048 sprites, created once and left inactive. Line drawing can
        // therefore enable pooled objects instead of instantiating new ones.
        m_lineRenderers = new SpriteRenderer[2048];
        for (var i = 0; i < m_lineRenderers.Length; ++i)
        {
            var lineObject = (GameObject) Instantiate(linePrefab, Vector3.zero, Quaternion.identity);
            lineObject.transform.parent = m_mapTrans;
            m_lineRenderers[i] = lineObject.GetComponent<SpriteRenderer>();
            lineObject.SetActive(false);
        }

        // ensure each loaded map is different
        m_mapPcg = new Pcg((ulong) DateTime.UtcNow.Ticks, (ulong) (DateTime.UtcNow.DayOfYear*Time.timeSinceLevelLoad));
        // ensure each random store is different
        m_storePcg = new Pcg((ulong) Time.timeSinceLevelLoad*1928347381uL, (ulong) DateTime.Now.Ticks);

        // With centre 16 and offset 8, the scuba block below sits at 8 to 11 by 8 to 9, and the
        // freediving block at 8 to 11 by 24 to 23.
        const int storeCenter = 16;
        const int storeOffset = 8;

        // This is a two-row grid of four positions. The first argument steps 8, 9, 10, 11 and the
        // second is 8 for the first row and 9 for the second. The result is eight entries.
        m_scubaItems = new ItemForSale[]
        {
            new ItemForSale(storeCenter-storeOffset+0, storeCenter-storeOffset+0),
            new ItemForSale(storeCenter-storeOffset+1, storeCenter-storeOffset+0),
            new ItemForSale(storeCenter-storeOffset+2, storeCenter-storeOffset+0),
            new ItemForSale(storeCenter-storeOffset+3, storeCenter-storeOffset+0),

            new ItemForSale(storeCenter-storeOffset+0, storeCenter-storeOffset+1),
            new ItemForSale(storeCenter-storeOffset+1, storeCenter-storeOffset+1),
            new ItemForSale(storeCenter-storeOffset+2, storeCenter-storeOffset+1),
            new ItemForSale(storeCenter-storeOffset+3, storeCenter-storeOffset+1),
        };

        // This mirrors the scuba grid on the other side of the centre. The second argument is
        // 16+8-0 = 24 for the first row and 16+8-1 = 23 for the second, so the rows count down
        // instead of up.
        m_freedivingItems = new ItemForSale[]
        {
            new ItemForSale(storeCenter-storeOffset+0, storeCenter+storeOffset-0),
            new ItemForSale(storeCenter-storeOffset+1, storeCenter+storeOffset-0),
            new ItemForSale(storeCenter-storeOffset+2, storeCenter+storeOffset-0),
            new ItemForSale(storeCenter-storeOffset+3, storeCenter+storeOffset-0),

            new ItemForSale(storeCenter-storeOffset+0, storeCenter+storeOffset-1),
            new ItemForSale(storeCenter-storeOffset+1, storeCenter+storeOffset-1),
            new ItemForSale(storeCenter-storeOffset+2, storeCenter+storeOffset-1),
            new ItemForSale(storeCenter-storeOffset+3, storeCenter+storeOffset-1),
        };

        // Two equal pools of 32768 SiltCell objects are allocated and filled up front, so every
        // slot in both arrays holds an object before any silt code reads it.
        m_processingSilt = new SiltCell[32768];
        for (var i = 0; i < m_processingSilt.Length; ++i) m_processingSilt[i] = new SiltCell();
        m_nextSilt = new SiltCell[32768];
        for (var i = 0; i < m_nextSilt.Length; ++i) m_nextSilt[i] = new SiltCell();

        // animate the player here
        m_spriteSets = new [] { graphicSprites, kanjiSprites, asciiSprites, hangulSprites };
        // The dictionary is created empty here, before the RegisterAnimations loop below runs for
        // each sprite set.
        m_nextSpriteAnimation = new Dictionary<Sprite, Sprite>();
        // This is a three-by-two table of ints, one row per breathing state named in the comments,
        // each row holding a pair of values.
        m_playerAnimation = new [,]
        {
            { 7, 8 }, // exhaled
            { 9, 10 }, // inhaled
            { 11, 12 }, // pleasurable
        };
        // The player's own SpriteRenderer comes from the same GameObject as this component.
        m_playerSr = GetComponent<SpriteRenderer>();
        // RegisterAnimations runs once for each of the four sprite sets in m_spriteSets, in array
        // order: graphic, kanji, ascii, then hangul.
        for (var g = 0; g < m_spriteSets.Length; ++g) RegisterAnimations(m_spriteSets[g]);

        // Every factory call takes itemId++, so each item's id equals its position in
        // platonicItems. Counting from "Nothing" at 0, Blood is 6 and Lungs is 7, which are the
        // ids AddItem uses further down. Inserting an entry earlier in the list shifts every later
        // id, including those two.
        var itemId = 0;
        // The catalogue is grouped into gases, tanks, harnesses, regulators, lights, accessories
        // and line reels, each made by its own PlatonicItem factory. The final int on most entries
        // feeds flagMask, which the sold-item scans read. Note the 5f in 2/(2+5f): it forces float
        // division, giving about 0.2857, where 2/(2+5) in integers would be 0.
        platonicItems = new []
        {
            // 0
            new PlatonicItem(itemId++, "Nothing", string.Empty, 0, 0, 0),

            // breathable
            PlatonicItem.NewGas(itemId++, "Dissolved Blood Gas", "Gas dissolved in your blood", 0, 2/(2+5f), 0.0f, 0.0f, 0.7143f, 1),
            PlatonicItem.NewGas(itemId++, "Compressed Air", "The most common diving gas, about 21% oxygen and 79% nitrogen. Safe to 60m/190\'.", 5, AirOxygen, 0.79f, 0f, 0f, 0),
            PlatonicItem.NewGas(itemId++, "Nitrox32", "32% oxygen, 68% nitrogen. Safe to 30m/100\'.", 20, 0.32f, 0.68f, 0f, 0f, 0),
            PlatonicItem.NewGas(itemId++, "Trimix 10/70/20", "10% oxygen, 70% helium, 20% nitrogen. Safe below 6m/20\'.", SleepPrice, 0.10f, 0.20f, 0.70f, 0f, 0),
            PlatonicItem.NewGas(itemId++, "Oxygen", "Pure oxygen meant for rebreathers and decompression.", 20, 1.0f, 0f, 0f, 0f, 0),

            // tanks
            PlatonicItem.NewTank(itemId++, "Blood", "Your blood.", 0, 2.8f, 2.8f, 1), // not available to buy
            PlatonicItem.NewTank(itemId++, "Lungs", "Your lungs.", 0, 4f, 4f, 1), // not available to buy
            PlatonicItem.NewTank(itemId++, "Aluminum-80", "The most common recreational tank with 80 cf./11L capacity.", 200, 11f, 2310f, 2),
            PlatonicItem.NewTank(itemId++, "5L Rebreather Tank", "Small tank commonly used with rebreathers.", 300, 5f, 1050f, 2),
            PlatonicItem.NewTank(itemId++, "18L Tank", "A large-capacity tank.", 500, 18f, 3780f, 2),

            // harness
            PlatonicItem.NewHarness(itemId++, "SCUBA BCD", "A bulky SCUBA harness with support for eight accessories.", 200, 8, 2),
            PlatonicItem.NewHarness(itemId++, "SCUBA Backplate", "A streamlined SCUBA harness with support for eight accessories.", 600, 8, 2),
            PlatonicItem.NewHarness(itemId++, "Freediving Harness", "A popular freediving harness with support for two accessories.", 200, 2, 4100),
            PlatonicItem.NewHarness(itemId++, "Technical Harness", "A freediving harness made from technical materials. Support for four accessories.", 600, 4, 4100),

            // regulators
            PlatonicItem.NewRegulator(itemId++, "Open Circuit", "A standard regulator that supports up to eight tanks, always producing bubbles.", 200, 8, 1.0f, 2050),
            PlatonicItem.NewRegulator(itemId++, "SC Rebreather", "A semi-closed regulator that reduces gas consumption by 50% with reduced bubbles.", 500, 2, 0.50f, 32768+2),
            PlatonicItem.NewRegulator(itemId++, "CC Rebreather", "A closed-circuit regulator that reduces gas consumption by 25% with bubbles only on ascent.", 900, 2, 0.25f, 2),

            // lights
            PlatonicItem.NewLight(itemId++, "Hand Light", "A general purpose diving light.", 250, 60f, 4500f, 9f, 14),
            PlatonicItem.NewLight(itemId++, "LED Spotlight", "A high-powered light with a narrow beam.", 500, 45f, 3000f, 25f, 14),
            PlatonicItem.NewLight(itemId++, "Gas Spotlight", "A bright light with a high power consumption.", 750, 90f, 1500f, 15f, 14),
            PlatonicItem.NewLight(itemId++, "Emergency Light", "A light with a long battery life for emergencies.", 300, 90f, 4500f, 4f, 14),
            PlatonicItem.NewLight(itemId++, "Safety Light", "A light with a wide beam but a lower range.", 250, 135f, 3000f, 4f, 14),
            PlatonicItem.NewLight(itemId++, "Beacon", "A light providing a burst of light for a brief time.", 1200, 180f, 600f, 7f, 14),

            // accessories
            PlatonicItem.NewAccessory(itemId++, "Compass", "Indicates horizontal direction.", 150, 70),
            PlatonicItem.NewAccessory(itemId++, "Dive Watch", "Reports the dive time.", 150, 38),
            PlatonicItem.NewAccessory(itemId++, "Metric DG", "Depth gauge that reports your current depth. Metric.", 150, 22),
            PlatonicItem.NewAccessory(itemId++, "Imperial DG", "Depth gauge that reports your current depth. Imperial.", 150, 534),
            PlatonicItem.NewAccessory(itemId++, "Dive Watch", "Reports the dive time.", 150, 38),
            PlatonicItem.NewAccessory(itemId++, "Metric SPG", "Submersible pressure gauge for your current tank. Metric.", 150, 130),
            PlatonicItem.NewAccessory(itemId++, "Imperial SPG", "Submersible pressure gauge for your current tank. Imperial.", 150, 642),
            PlatonicItem.NewAccessory(itemId++, "Oxygen Monitor", "Provides an estimate of blood oxygen partial pressure.", 500, 16384+2),
            PlatonicItem.NewAccessory(itemId++, "M. Nitrogen Monitor", "Estimates the safe depth for decompression. Metric.", 300, 8192+2),
            PlatonicItem.NewAccessory(itemId++, "I. Nitrogen Monitor", "Estimates the safe depth for decompression. Imperial.", 300, 8704+2),
            PlatonicItem.NewAccessory(itemId++, "M. Dive Computer", "Reports depth, time, and safe decompression depth. Metric.", 1000, 8242),
            PlatonicItem.NewAccessory(itemId++, "I. Dive Computer", "Reports depth, time, and safe decompression depth. Imperial.", 1000, 8754),
            PlatonicItem.NewAccessory(itemId++, "M. SPG Console", "Reports depth and tank pressure. Metric.", 500, 146),
            PlatonicItem.NewAccessory(itemId++, "I. SPG Console", "Reports depth and tank pressure. Imperial.", 500, 658),
            PlatonicItem.NewAccessory(itemId++, "M. Bottom Timer", "Reports depth and dive time. Metric.", 500, MetricBottomTimerFlags),
            PlatonicItem.NewAccessory(itemId++, "I. Bottom Timer", "Reports depth and dive time. Imperial.", 500, 566),
            PlatonicItem.NewAccessory(itemId++, "M. Gas Computer", "Estimates oxygen partial pressure, safe depth, and shows current tank pressure. Metric.", 1500, 24576+134),
            PlatonicItem.NewAccessory(itemId++, "I. Gas Computer", "Estimates oxygen partial pressure, safe depth, and shows current tank pressure. Imperial.", 1500, 25088+134),
            PlatonicItem.NewAccessory(itemId++, "Diving Knife", "Necessary for cutting lines.", 20, 0x406),

            // diving line reels
            PlatonicItem.NewLineReel(itemId++, "Short Line Reel", " 45m/148\' of line.", 20, 9, 6),
            PlatonicItem.NewLineReel(itemId++, "Medium Line Reel", "90m/295\' of line.", 45, 18, 6),
            PlatonicItem.NewLineReel(itemId++, "Long Line Reel", "120m/400\' of line.", 65, 24, 6),
            PlatonicItem.NewLineReel(itemId++, "Ariadnean Line Reel", "160m/525\' of line.", 90, 32, 6),
        };

        // calculate how much items are distributed in each category
        var scubaCount = 0;
        var scubaBoughtIdx = 0;
        for (var i = 0; i < platonicItems.Length; ++i)
        {
            // Masking with FlagScubaSold and shifting right by one gives each item a 0 or 1
            // contribution when the flag has the value 2. The fill loop below writes one slot per
            // item that IsSet reports, so this count and that fill must agree or the array is the
            // wrong size.
            scubaCount += (platonicItems[i].flagMask & PlatonicItem.FlagScubaSold) >> 1;
        }

        // The array is sized from the first pass, so it holds exactly the scuba-sold items and
        // nothing else.
        m_scubaItemsSold = new int[scubaCount];
        for (var i = 0; i < platonicItems.Length; ++i)
        {
            // The second pass stores catalogue indices, not items, in ascending order. The store
            // can look items up in platonicItems through these indices.
            if (IsSet(platonicItems[i].flagMask, PlatonicItem.FlagScubaSold)) m_scubaItemsSold[scubaBoughtIdx++] = i;
        }

        var freedivingCount = 0;
        var freedivingBoughtIdx = 0;
        for (var i = 0; i < platonicItems.Length; ++i)
        {
            // This is the same counting scheme for FlagFreedivingSold, shifting right by two. Each
            // item adds 0 or 1 when the flag has the value 4.
            freedivingCount += (platonicItems[i].flagMask & PlatonicItem.FlagFreedivingSold) >> 2;
        }

        // As with the scuba list, the array length comes from the count pass and must match the
        // number of indices written next.
        m_freedivingItemsSold = new int[freedivingCount];
        for (var i = 0; i < platonicItems.Length; ++i)
        {
            // The list stores catalogue indices in ascending order. An item can appear in both
            // this list and the scuba list if both flags are set.
            if (IsSet(platonicItems[i].flagMask, PlatonicItem.FlagFreedivingSold)) m_freedivingItemsSold[freedivingBoughtIdx++] = i;
        }

        // initial variable sets
        inventory = new Item[32];
        // All 32 inventory slots get an Item object up front, so no slot is ever null.
        for (var i = 0; i < 32; ++i) inventory[i] = new Item();
        // The count starts at 1, so slot 0 is already counted before the two AddItem calls below.
        numInventory = 1;

        // start with blood tank as default, attach breather to track player variables
        AddItem(6); // blood
        // This call sits between the two AddItem calls, so at that point only the blood tank has
        // been added and the lungs item has not.
        FillTank(1, 1);
        // The Lungs item, catalogue id 7, is added second, after the blood tank has been filled.
        AddItem(7); // breather
        // The player state is set only after both starting items are in the inventory.
        m_playerState = 1;

        // gameplay
        m_breathT = 0;
        // The breathing scale starts at the exhaled value with the inhaled value as its target,
        // and m_breathT is reset to 0 just above.
        m_playerSourceScale = ExhaledScale;
        m_playerTargetScale = InhaledScale;
        m_pTrans = transform;
        m_playerTurns = 0;
        // Eight tank slots and eight accessory slots, matching the largest counts offered in the
        // catalogue: eight tanks on the open-circuit regulator and eight accessories on the SCUBA
        // harnesses.
        equippedTankIdxs = new int[8];
        equippedAccessoryIdxs = new int[8];
        // There are 256 line points, all set to Vector3.zero. The loop makes that starting value
        // explicit for every entry.
        currentLine = new Vector3[256];
        for (var i = 0; i < currentLine.Length; ++i) currentLine[i] = Vector3.zero;

        // this is log data, not the line trail for the player (see currentLine above for that)
        m_log = new DiveLog[48];
        // Forty-eight log entries are allocated up front, each holding its own DiveLog object.
        for (var i = 0; i < m_log.Length; ++i) m_log[i] = new DiveLog();

        // bubbles render over the player
        bubbles.renderer.sortingLayerID = 2;

        // initialize bodies
        m_bodies = new Body[MaxBodies];
        // m_bodies and m_graves are both MaxBodies long and fully filled with Body objects.
        for (var i = 0; i < MaxBodies; ++i) m_bodies[i] = new Body();
        m_graves = new Body[MaxBodies];
        for (var i = 0; i < MaxBodies; ++i) m_graves[i] = new Body();

        // LoadBodies is called only after both body arrays are fully filled.
        LoadBodies();

        // The offset puts the camera 10 units toward negative z. That keeps it in front of the
        // map, whose tiles sit at world z 0 and above.
        m_cameraOffset = new Vector3(0f, 0f, -10f);

        // States are looked up by position in this array, as with State.Loader below, so the order
        // must match the State index constants. Each entry passes an update, a late update, an
        // enter and an exit delegate plus a bool. The loader uses NopUpdate in the enter position,
        // and only the game state supplies a real late update.
        m_states = new []
        {
            new State(LoaderUpdate, NopUpdate, NopUpdate, LoaderOnExit, false),
            new State(TitleUpdate, NopUpdate, TitleOnEnter, TitleOnExit, false),
            new State(GameUpdate, GameLateUpdate, GameOnEnter, GameOnExit, true),
            new State(EquipUpdate, NopUpdate, EquipOnEnter, EquipOnExit, true),
            new State(SelectUpdate, NopUpdate, SelectOnEnter, SelectOnExit, true),
            new State(GameOverUpdate, NopUpdate, GameOverOnEnter, GameOverOnExit, false),
            new State(GameWonUpdate, NopUpdate, GameWonOnEnter, GameWonOnExit, false),
            new State(OptionsUpdate, NopUpdate, OptionsOnEnter, OptionsOnExit, true),
        };
        // The current state is set directly instead of through an enter call, so the loader's
        // enter step, NopUpdate, does not run here.
        m_currentState = m_states[State.Loader];

        // The credits text is copied once from its source component at startup.
        gameWonCredits.text = gameWonCreditsSource.text;
        // GasColors is static on ItemGui, so this assignment is shared by every ItemGui and is set
        // before any state update runs.
        ItemGui.GasColors = new []
        {
            Color.red,
            Color.yellow,
            Color.green,
        };

        // The cached buttons come from the first tank slot and the first accessory slot only.
        m_equipmentTankButton = equipmentTanks[0].GetComponent<Button>();
        m_equipmentAccessoryButton = equipmentAccessories[0].GetComponent<Button>();

        // There are 16 slot-to-inventory indices, one for each of the equipmentSlots entries used
        // in the selection navigation below.
        m_slotToInventoryIdx = new int[16];

        // With eight tanks and eight accessories, 19 entries hold harness at 0, regulator at 1,
        // the tanks from SlotTanks, the accessories from SlotAccessories, and cancel at
        // SlotCancel. The constants must place the groups so they stay in range and do not
        // overlap.
        m_equipmentNavigation = new RectTransform[19]; // harness, regulator, tanks, accessories, cancel
        m_equipmentNavigation[0] = equipmentHarness.GetComponent<RectTransform>();
        m_equipmentNavigation[1] = equipmentRegulator.GetComponent<RectTransform>();
        for (var i = 0; i < equipmentTanks.Length; ++i)
        {
            // Tank rects go into slots SlotTanks to SlotTanks plus equipmentTanks.Length minus
            // one. A longer equipmentTanks array would run into the accessory range.
            m_equipmentNavigation[SlotTanks+i] = equipmentTanks[i].GetComponent<RectTransform>();
        }
        for (var i = 0; i < equipmentAccessories.Length; ++i)
        {
            m_equipmentNavigation[SlotAccessories+i] = equipmentAccessories[i].GetComponent<RectTransform>();
        }
        // The cancel entry is written last, after the loops, so it keeps its own slot.
        m_equipmentNavigation[SlotCancel] = equipmentCancel.GetComponent<RectTransform>();

        // Seventeen entries: the 16 equipmentSlots in positions 0 to 15, then cancel at 16.
        m_selectionNavigation = new RectTransform[17];
        for (var i = 0; i < 16; ++i)
        {
            m_selectionNavigation[i] = equipmentSlots[i].GetComponent<RectTransform>();
        }
        // The same cancel button's rect ends both navigation arrays, so both screens share one
        // cancel control.
        m_selectionNavigation[16] = equipmentCancel.GetComponent<RectTransform>();

        // The cursor's Image is cached once here.
        m_equipmentCursorImage = equipmentCursor.GetComponent<Image>();

        // Two rows of 16 Tissue entries, nitrogen first and helium second. The row index selects
        // the gas and the column index selects the compartment. Going down each row, the first
        // argument rises (4 to 635, and 1.5 to 239.6), the second falls and the third rises, so
        // the columns run in the same order in both rows.
        m_tissueTable = new [,]
        {
            {
                // nitrogen tissues
                new Tissue(4f, 1.2599f, 0.505f),
                new Tissue(8f, 1f, 0.6514f),
                new Tissue(12.5f, 0.8618f, 0.7222f),
                new Tissue(18.5f, 0.7562f, 0.7725f),
                new Tissue(27f, 0.6667f, 0.8125f),
                new Tissue(38.3f, 0.5933f, 0.8434f),
                new Tissue(54.3f, 0.5282f, 0.8693f),
                new Tissue(77f, 0.4701f, 0.891f),
                new Tissue(109f, 0.4187f, 0.9092f),
                new Tissue(146f, 0.3798f, 0.9222f),
                new Tissue(187f, 0.3497f, 0.9319f),
                new Tissue(239f, 0.3223f, 0.9403f),
                new Tissue(305f, 0.2971f, 0.9477f),
                new Tissue(390f, 0.2737f, 0.9544f),
                new Tissue(498f, 0.2523f, 0.9602f),
                new Tissue(635f, 0.2327f, 0.9653f),
            },
            {
                // helium tissues
                new Tissue(1.5f, 1.7435f, 0.1911f),
                new Tissue(3f, 1.3838f, 0.4295f),
                new Tissue(4.7f, 1.1925f, 0.5446f),
                new Tissue(7f, 1.0465f, 0.6265f),
                new Tissue(10.2f, 0.9226f, 0.6917f),
                new Tissue(14.5f, 0.8211f, 0.742f),
                new Tissue(20.5f, 0.7309f, 0.7841f),
                new Tissue(29.1f, 0.6506f, 0.8195f),
                new Tissue(41.1f, 0.5794f, 0.8491f),
                new Tissue(55.1f, 0.5256f, 0.8703f),
                new Tissue(70.6f, 0.484f, 0.886f),
                new Tissue(90.2f, 0.446f, 0.8997f),
                new Tissue(115.1f, 0.4112f, 0.9118f),
                new Tissue(147.2f, 0.3788f, 0.9226f),
                new Tissue(187.9f, 0.3492f, 0.9321f),
                new Tissue(239.6f, 0.322f, 0.9404f),
            },
        };

        // Sixteen floats per gas, one per column of the tissue table. Both arrays start at 0 by
        // default.
        m_tissueNitrogen = new float[16];
        m_tissueHelium = new float[16];

        // Effects get their own generator, so draws for effects leave the map and store sequences
        // unchanged.
        m_fxPcg = new Pcg((ulong) DateTime.Now.Ticks, (ulong) (DateTime.Now.Day*Time.timeSinceLevelLoad));

        // ChangeSprites is called only after the sprite sets, animations, tiles and map renderers
        // have been built, and uses the graphics index read from PlayerPrefs.
        ChangeSprites(m_graphicsIdx);

        // Plain hint strings, one line each, held as a pool for the scuba store's dialogue.
        m_scubaQuotes = new []
        {
            "Plan the dive, dive the plan.",
            "You can only anchor your dive reel to a solid surface below you.",
            "Dive lines can be placed to make future dives safer.",
            "If you're connected to your dive line, you can follow it back to the anchor point.",
            "Be careful if you tie off a dive line. If the line isn't taut, you could get stuck. A dive knife can save you.",
            "Manage your gas: 1/3 in, 1/3 out, and 1/3 for safety.",
            "Remember to check your gauges periodically. It's easy to lose track of how much gas you have left.",
            "An SPG will tell you your current tank's remaining pressure. They're essential!",
            "You'll breathe more gas at deeper depths because there's more pressure.",
            "Caves can silt! Stay calm if it happens, and follow your line to get out.",
            "Bumping into solid objects can cause silting. Be careful where you swim!",
            "Bubbles can cause silting if they hit something as they rise.",
            "Rebreathers reduce your gas consumption and produce fewer bubbles.",
            "Don't hold your breath unless you want your lungs to pop like a balloon when you ascend!",
            "Don't forget your safety stop! Ascend slowly to prevent decompression sickness.",
            "Nitrogen narcosis can be disorienting. Learn to work through it or use a gas with less nitrogen.",
            "Trimix doesn't provide enough oxygen at shallow depths. It's meant for deeper dives.",
            "Three lights should ensure you don't run out of power.",
            "All the lights here use solar rechargable batteries. Returning to the surface will restore their power.",
            "You can only change your equipment on the surface. Once you're in the water, rely on your gauges.",
            "Make certain you equip any new items before you dive. You can't swap them once you're in the water.",
            "If you don't want an item anymore, you can recycle it to gain some money.",
        };

        // Hint lines for the freediving store. This pool is separate from the scuba one, so each
        // store keeps its own set.
        m_freediverQuotes = new []
        {
            "Freediving just requires you to hold your breath before you dive. You don't need much else!",
            "Have you tried holding your breath? Try on the surface to determine how long you can!",
            "A good rule of thumb is to only dive as long as you can hold your breath on the surface.",
            "Being in the cold water will activate your dive reflex. You'll be able to hold your breath longer.",
            "Hyperventilation can lead to blackouts. Some freedivers use it to reduce their urge to breathe.",
            "Blacking out at the surface can be just as problematic as blacking out underwater if you're not careful!",
            "You can't descend to the bottom of the cave freediving and come back out. Know your limits.",
            "Lights are essential for diving in a cave. So are backups.",
            "All the lights I sell use solar rechargeable batteries. Just pop back to the surface to recharge them.",
            "A dive line can help you find your way back...but so can being aware of your surroundings.",
            "Practice using a dive line on land. Retrace your steps to pick up your line unless you anchored both ends.",
            "Anchoring a line at the surface will let you follow it back.",
            "You can only anchor to solid surfaces beneath you.",
            "Remember to relax when something happens. You have plenty of time to think before taking an action.",
            "Decompression sickness isn't as much of a problem for freedivers.",
            "Practice moving on land. It's safe and will prepare you for the water.",
            "It's easy to become disoriented as you swim. Pay attention to your surroundings and yourself.",
            "Make certain to equip any new gear you buy before diving. You can't change once you're in the water.",
        };

        // SleepPrice is concatenated into two of these lines when the array is built, so the text
        // holds the price as it stands when Awake runs.
        m_innkeeperQuotes = new []
        {
            "Welcome to my hotel!",
            "I just recently arrived myself. This was an opportunity too good to miss!",
            "Yes, it's a small building. We've just finished to support the sudden influx of interest!",
            "One night is $" + SleepPrice + ".",
            "I hear divers use desks to review their dives. Some don't even stay the night!",
            "It's a small room, but the bed is soft. It's yours for $" + SleepPrice + " a night.",
            "Sleep lets the dust settle, as it were.",
            "I heard that time doesn't pass until you take an action. What a strange idea!",
            "Keep the floors dry, please! I've yet to hire any help!",
            "Staying in business is easy with some regulars and a high turnover.",
            "The retailers hate restocking while it's light out. I don't understand it myself.",
        };

        // Plain dialogue lines for the scientist. None use format placeholders, unlike the buying
        // quotes that follow.
        m_scientistQuotes = new []
        {
            "I came as soon as I could when I heard about the discovery of this cave!",
            "The Yendori people were rumored to live in this area, but there hasn't been any definitive proof. Yet.",
            "The Yendori were rumored to make exquisite amulets. Should you find one, bring it here immediately.",
            "My research suggests that the Yendori placed amulets in caves for others to retrieve as a rite of passage.",
            "If I'm correct, the amulet will be at the bottom of the cave system. Somewhere.",
            "Bones, shells, and skulls could be from animals that lived at the same time of the Yendori.",
            "Clay shards from pottery and other utensils could have been used by the Yendori. Or from later people.",
            "I'll pay you for any relics you find. As long as I keep getting grants, at least!",
            "I've spent a small fortune getting this camp set up.",
            "Other researchers could be arriving any day. I need you to find the amulet before they do!",
            "I will of course put you in the acknowledgements of the papers.",
            "I can't write without more relics to analyze.",
            "Finding an amulet would be an amazing discovery, finally validating my research!",
            "I will continue writing while you swim.",
            "If you're not interested in finding the relics, there are plenty of others who would be.",
            "I know your family could use the money. That's why I'm paying you so much for the relics!",
        };

        // Each line holds {0:n0}, for use with string.Format and an amount. n0 adds group
        // separators and drops decimals, so 1234.6 becomes "1,235" under an English culture. The
        // dollar sign is literal text, and each line must keep exactly one placeholder at index 0.
        m_scientistBuyingQuotes = new []
        {
            "Excellent work! Here's ${0:n0}.",
            "I will analyze these most carefully. Here is ${0:n0} for your trouble.",
            "Isn't being in the acknowledgements enough? No? Well, here's ${0:n0}.",
            "Research is a costly endeavour. In this case, ${0:n0}.",
            "Are you sure these aren't fake? I'll give you ${0:n0} just in case.",
            "${0:n0} is more than fair for the current state.",
            "${0:n0} is a small price to pay for the chance to publish.",
            "${0:n0} is a steep price given the University's budget cuts.",
            "${0:n0} is a small fortune in the local currency, no?",
            "Let me take those before they are damaged even more. There's ${0:n0} for your trouble.",
        };

        // Plain dialogue lines for the doctor, with no placeholders.
        m_doctorQuotes = new []
        {
            "I'm volunteering my time to keep the camp safe.",
            "Carbon dioxide controls your need to breathe.",
            "Hyperventilation reduces your blood's carbon dioxide levels. It can lead to blackouts or worse while freediving.",
            "Your body absorbs nitrogen and helium from the gasses you breathe.",
            "If you absorb too much nitrogen or helium and ascend too quickly, you can get decompression sickness.",
            "Decompression sickness will make your blood bubble like a can of soda at atmospheric pressure. I don't have the equipment to treat it, so it's fatal here!",
            "It takes time for your body to eliminate nitrogen and helium from its tissue. A good night's sleep is the best way to do so.",
            "Slowly ascending can reduce your chances of decompression sickness. Dive computers monitor the safe depth you can ascend to.",
            "Breathing less nitrogen will reduce the amount your body absorbs.",
            "Pressure increases as you descend. You'll breathe more gas at deeper depths.",
            "Breathing nitrogen can lead to nitrogen narcosis. It'll be harder to focus on your surroundings.",
            "Ascending will eliminate nitrogen narcosis. It's not fatal, though.",
            "Breathing gasses with less nitrogen will let you descend further before becoming narcotic.",
            "Greater ambient pressures increase the relative pressure of each gas, or its partial pressure.",
            "A partial pressure of oxygen greater than 1.6 bar can lead to eventual seizures.",
            "Gasses with a higher oxygen content reach dangerous partial pressures at shallower depths.",
            "Gasses with low oxygen content can cause suffocation at shallow depths---the oxygen's partial pressure is too low.",
            "The pressure at deeper depths allow you to breathe gasses with low oxygen content.",
            "Be careful out there!",
            "Should you recover a diver's body, I can hande the burial.",
            "I don't have much equipment here, but diving accessories can help you monitor yourself during a dive.",
            "Everything takes time while diving. Even checking your gauges will require breathing gas.",
        };

        // Doctor lines for accepting a body, with no placeholders.
        m_doctorAcceptingBodyQuotes = new []
        {
            "Another poor soul. Thank you, I'll handle things from here.",
            "If you're not careful, this could be your fate. Be safe.",
            "It always ends. That's what gives it value. Thank you for recovering the body.",
            "We all get a lifetime. No more, no less. Thank you for the recovery.",
            "How many more will pay the price searching for the amulet? I'll bury this poor wretch.",
        };

        // Plain dialogue strings with no placeholders.
        m_developerQuotes = new []
        {
            "Thank you for playing Anoxic Depths!",
            "I'd love to hear from you. Send me an email at support@mail.example and let me know what you thought.",
            "Have you looked around town? Flowers are blooming.",
            "Anoxic Depths was originally a seven-day roguelike.",
            "Cave diving is relatively safe as long as you have sufficient training and don't panic. Or so I hear.",
            "What did you decide to do with the relics you found? And the amulet?",
        };

        // Plain dialogue strings with no placeholders.
        m_thugQuotes = new []
        {
            "Hello, friend.",
            "You are brave to enter the waters. You will learn quickly, I'm sure.",
            "Spend wisely, for your family suffered much to raise funds for you.",
            "They pay me to guard the camp. It is not much, but it's better than starving.",
            "They dismissed the workers after the wall was completed.",
            "They are worried about theft. Theft! While they plunder our heritage.",
            "I'm afraid I cannot let you leave. Their fear is strong, and I need the money for my family.",
            "Should you not succeed, others will come. We are all hungry. So too, our families.",
            "The doctor is afraid to visit our town. Our people are sick, too!",
            "I envy your room. I cannot afford it.",
            "If there is an amulet, it belongs to our people.",
            "I wish you success, as do your friends and family.",
            "Are we descended from the Yendori? I do not know, but I like to think so.",
            "My clothes? They scare people thinking about raiding the camp. For now, at least.",
            "The people here very focused. Sometimes they do not see the consequences of their actions.",
            "You are not the first to answer the researcher's request. I hope you are the last.",
        };

        // Like the scientist buying quotes, each line has one {0:n0} slot for an amount passed
        // through string.Format, and the "$" before it is literal.
        m_thugBuyingQuotes = new []
        {
            "These are beautiful. I will ensure the museums in the Capital receive them. By the way, the town families have raised ${0:n0} for you.",
            "Impressive! The Capital's museums will surely receive them. The laborors of our town believe in you and have raised ${0:n0}. Take it.",
            "I just received ${0:n0} meant for you; here you are. And you have had more success? People will tell stories of your bravery.",
            "${0:n0} is all we have raised for you, I'm sorry. Our people will take your findings to the Capital.",
        };

        // Lines for handing over a body, with no placeholders.
        m_thugBodyQuotes = new []
        {
            "The family will want to handle the burial. I'll ensure they receive the body. Thank you for retrieving it.",
            "They were young and healthy, and now they are bloated and decaying. I'll ensure their family receives the body. Thank you for your efforts.",
            "Be careful you do not suffer the same fate! Their family will weep for weeks after they receive the body. They will thank you, though.",
            "Their family will inherit what they earned, but what a cost to pay. Thank you for your kindness.",
        };
    }
}
