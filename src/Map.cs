/*
 * Runs a 4x4 sliding-merge board drawn in an isometric layout, where two equal values slide
 * together and combine into the next value, and reaching value 12 wins. InitStory, called from
 * Start, builds the cell tiles and the pools of merge effects and gold icons once; ClearMap,
 * InitMenu and InitPlay then reuse them. Arrow keys or diagonal swipes reach Move only while state
 * is WAIT. Move shifts tiles through FindNear, MoveTile and MergeTile, sets state to MOVE and
 * schedules CreateNew, which adds a tile, returns to WAIT and checks for success or failure.
 * Merges can spawn or collect gold icons, which credit gold through AddGold.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Map : MonoBehaviour {
    /// <summary>
    /// This is the winning value: CreateNew reports SUCCESS when level, the highest tile value on
    /// the board, equals it.
    /// </summary>
    public const int MAX_NUM = 12;

    /// <summary>
    /// These are minimum swipe distances in world units along x and y. Move also uses
    /// MIN_TOUCH_WIDTH as the seconds of delay per cell before CreateNew runs.
    /// </summary>
    const float MIN_TOUCH_WIDTH = 0.2f;
    const float MIN_TOUCH_HEIGHT = 0.15f;

    /// <summary>
    /// Offset of a gold icon from its tile's sprite position, used by AddGoldIcon and Tile.MoveTo.
    /// </summary>
    public static Vector3 goldLocalPos = new Vector3(0, 1.6f, -5f);

    public GameObject boardObj;
    /// <summary>
    /// Awake sets this to the Map that woke last; RemoveGold credits gold through it.
    /// </summary>
    public static Map Instance;

    /// <summary>
    /// Cells are indexed [y, x] and filled in InitStory, so every other method needs Start to have
    /// run first.
    /// </summary>
    public Tile[,] cells;

    int width = 4;
    int height = 4;
    public int score;
    public int level;

    /// <summary>
    /// Gold earned in the current round; InitMenu and InitPlay reset it, and AddGold also forwards
    /// each amount to the user's total.
    /// </summary>
    public int mapGold;

    /// <summary>
    /// Only WAIT lets keys and swipes call Move. Move sets MOVE, and CreateNew sets WAIT, SUCCESS
    /// or FAIL.
    /// </summary>
    [HideInInspector]
    public MAP_STATE state;

    /// <summary>
    /// Pools of effect animators created in InitStory; an entry counts as in use while its
    /// GameObject is active.
    /// </summary>
    List<tk2dSpriteAnimator> mergeAnims;
    /// <summary>
    /// downPos holds the world point where the press began. OnMouseOver clears isDown after one
    /// move, so one swipe moves the board once.
    /// </summary>
    Vector3 downPos;
    bool isDown;

    public GameObject goldPrefab;
    List<tk2dSpriteAnimator> goldAnims;

    void Awake()
    {
        Instance = this;
        cells = new Tile[height, width];

        mergeAnims = new List<tk2dSpriteAnimator>();
        goldAnims = new List<tk2dSpriteAnimator>();
    }

	void Start () {
        InitStory();
    }

    public void ClearMap()
    {
        Util.d("ClearMap");

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // SetVal(-1) marks the cell empty and hides its sprite. Gold links are dropped
                // here and every pooled gold icon is hidden below, but merge effects are left as
                // they are.
                cells[y, x].SetVal(-1);
                cells[y, x].goldAnim = null;
                cells[y, x].goldVal = 0;
            }
        }

        foreach (tk2dSpriteAnimator anim in goldAnims)
        {
            anim.gameObject.SetActive(false);
        }
    }

    public void InitMenu()
    {
        ClearMap();

        // No tiles are placed and state becomes MENU, so the board ignores input.
        score = 0;
        level = 0;
        mapGold = 0;

        UpdateUI();

        state = MAP_STATE.MENU;
    }

    public void InitPlay()
    {
        ClearMap();
        // Places two starting tiles; the counters are then reset, and UpdateUI sets level to the
        // larger starting value, 0 or 1.
        SetRandomTile();
        SetRandomTile();

        score = 0;
        level = 0;
        mapGold = 0;

        UpdateUI();

        state = MAP_STATE.WAIT;
    }

    public void InitStory()
    {
        Util.d("Map.InitStory");

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Each cell gets its own Tile with its own tk2dSprite, created empty at its grid
                // coordinates and parented to the board.
                GameObject unitObj = new GameObject("tile");
                Tile unit = unitObj.AddComponent<Tile>();
                tk2dSprite img = unitObj.AddComponent<tk2dSprite>();
                unit.unitSpr = img;

                unit.Create(x, y, -1);
                unit.transform.parent = boardObj.transform;
                cells[y, x] = unit;
            }
        }

        // Six pooled merge effects exist; while all six are playing, ShowMergeFx shows nothing for
        // further merges.
        for (int index = 0; index < 6; index++)
        {
            GameObject go = new GameObject("fx_merge");
            tk2dSprite spr = go.AddComponent<tk2dSprite>();
            spr.SetSprite(GameController.Instance.SCs[0].spriteCollection, "fx_00");
            tk2dSpriteAnimator ani = go.AddComponent<tk2dSpriteAnimator>();
            ani.Library = GameController.Instance.Anims[0];
            go.transform.parent = boardObj.transform;
            go.SetActive(false);
            mergeAnims.Add(ani);
        }

        // gold
        for (int index = 0; index < 16; index++)
        {
            // Sixteen gold icons, one per cell, are cloned from goldPrefab; the prefab must carry
            // a tk2dSpriteAnimator.
            GameObject go = Instantiate(goldPrefab) as GameObject;
            tk2dSpriteAnimator ani = go.GetComponent<tk2dSpriteAnimator>();
            go.transform.parent = boardObj.transform;
            go.SetActive(false);
            goldAnims.Add(ani);
        }
    }

    /// <summary>
    /// Re-skins the board from the current sprite collection: every cell sprite is set to knight_00
    /// of that collection, and each merge effect takes the current animation library and the fx_00
    /// sprite.
    /// </summary>
    public void ChangeStory()
    {
        Util.d("Map.ChangeStory");
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                Tile unit = cells[i, j];
                unit.unitSpr.SetSprite(GameController.Instance.CurSC.spriteCollection, "knight_00");
            }
        }

        foreach (tk2dSpriteAnimator anim in mergeAnims)
        {
            anim.Library = GameController.Instance.CurAnim;
            tk2dSprite fxSprite = anim.gameObject.GetComponent<tk2dSprite>();
            fxSprite.SetSprite(GameController.Instance.CurSC.spriteCollection, "fx_00");
        }
    }
	
	void Update () {
        // Keys are read only in WAIT, so a move in progress blocks the next one.
        if (state != MAP_STATE.WAIT) return;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Move(DIR.LEFT);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Move(DIR.RIGHT);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            Move(DIR.UP);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            Move(DIR.DOWN);
        }
    }

    void AddGoldIcon(Tile tile)
    {
        // per is a roll from 0 to 99. Values 1 to 5 get size 1 only on 70 to 99 (30%). Values 6 to
        // 9 get none below 40, size 1 below 50, size 2 below 90, and size 3 otherwise. Values of
        // 10 and up get none below 30, size 2 below 70, and size 3 otherwise. Empty and value-0
        // tiles never get gold. For example, value 7 with a roll of 85 gives size 2.
        int per = UnityEngine.Random.Range(0, 100);
        int val = 1;

        if (tile.val <= 0) return;

        if (tile.val <= 5)
        {
            if (per < 70) return;
            val = 1;
        }
        else if (tile.val >= 6 && tile.val <= 9)
        {
            if (per < 40) return;
            if (per < 50) val = 1;
            else if (per < 90) val = 2;
            else val = 3;
        }
        else
        {
            if (per < 30) return;
            if (per < 70) val = 2;
            else val = 3;
        }

        // Uses the first inactive pooled icon, plays clip gold0, gold1 or gold2 for size 1, 2 or
        // 3, and places it above the tile. If all 16 icons are active, the tile gets no gold.
        foreach (tk2dSpriteAnimator anim in goldAnims)
        {
            if (!anim.gameObject.activeSelf)
            {
                anim.Play("gold" + (val - 1));
                anim.gameObject.SetActive(true);
                anim.gameObject.transform.localPosition = goldLocalPos;
                anim.gameObject.transform.localPosition = tile.transform.localPosition + goldLocalPos;
                tile.goldAnim = anim;
                tile.goldVal = val;
                break;
            }
        }
    }

    /// <summary>
    /// Plays the merge clip on the first idle pooled effect, one unit above the tile; the
    /// completion handler deactivates it, which returns it to the pool.
    /// </summary>
    void ShowMergeFx(Tile tile)
    {
        foreach (tk2dSpriteAnimator ani in mergeAnims)
        {
            if (!ani.gameObject.activeSelf)
            {
                ani.gameObject.SetActive(true);
                ani.gameObject.transform.localPosition = new Vector3(
                    tile.transform.localPosition.x, tile.transform.localPosition.y + 1, -5f);
                ani.AnimationCompleted = (arg1, arg2) => {
                    ani.gameObject.SetActive(false);
                };
                tk2dSpriteAnimationClip clip = ani.GetClipByName("merge");
                ani.Play(clip);
                break;
            }
        }
    }

    void OnMouseDown()
    {
        // Unity sends the OnMouse events to this object's collider. The press point is converted
        // to world space through the tk2d camera so OnMouseOver can measure the drag against it.
        downPos = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        isDown = true;
    }

    void OnMouseUp()
    {
        isDown = false;
    }

    void OnMouseOver()
    {
        // Swipes are diagonal to match the isometric grid: right-up is RIGHT (+x), right-down is
        // DOWN (+y), left-up is UP and left-down is LEFT. Both offsets must pass their thresholds,
        // so a drag of (0.3, 0.1) does nothing until y exceeds 0.15.
        if(!isDown || state != MAP_STATE.WAIT) return;
        
        Vector3 pos = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        float difx = pos.x - downPos.x;
        float dify = pos.y - downPos.y;

        if(difx > MIN_TOUCH_WIDTH)
        {
            if(dify > MIN_TOUCH_HEIGHT)
            {
                Move(DIR.RIGHT);
                isDown = false;
            }
            else if(dify < -MIN_TOUCH_HEIGHT)
            {
                Move(DIR.DOWN);
                isDown = false;
            }
        }
        else if(difx < -MIN_TOUCH_WIDTH)
        {
            if(dify > MIN_TOUCH_HEIGHT)
            {
                Move(DIR.UP);
                isDown = false;
            }
            else if(dify < -MIN_TOUCH_HEIGHT)
            {
                Move(DIR.LEFT);
                isDown = false;
            }
        }
    }

    public void EndPlay()
    {
    }

    /// <summary>
    /// Collects the empty cells and returns one at random, or null when the board is full.
    /// </summary>
    Tile GetAvailable()
    {
        List<Tile> list = new List<Tile>();
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                Tile unit = cells[i, j];
                if (unit.val == -1) list.Add(unit);
            }
        }

        int len = list.Count;
        if(len == 0)
        {
            return null;
        }

        return list[UnityEngine.Random.Range(0, len)];
    }

    Tile GetTile(int x, int y)
    {
        // Out-of-range coordinates yield null, which IsMoveAvailable relies on at the right and
        // bottom edges.
        if(x < 0 || x >= width || y < 0 || y >= height)
        {
            return null;
        }

        return cells[y, x];
    }

    /// <summary>
    /// Sets the value and redraws the sprite at once with no fade, then gives the tile a chance of
    /// a gold icon.
    /// </summary>
    void SetTile(int x, int y, int val, int goldVal)
    {
        Tile tile = cells[y, x];
        tile.SetVal(val, true, false);

        AddGoldIcon(tile);
    }

    void SetRandomTile()
    {
        Tile tile = GetAvailable();

        if (tile != null)
        {
            // A new tile is value 0 with 90% chance, otherwise 1, and it fades in; a full board
            // gets no new tile.
            tile.SetVal(UnityEngine.Random.value < 0.9f ? 0 : 1, true, true);
        }
    }

    /// <summary>
    /// The destination takes the value and any gold first, so its MoveTo slides both the sprite and
    /// the gold icon in from the source cell; the source is emptied afterwards. Returns the
    /// Manhattan distance, e.g. 3 from (0,1) to (3,1).
    /// </summary>
    int MoveTile(Tile tile, int x, int y)
    {
        Tile to = cells[y, x];
        to.SetVal(tile.val, true, false);

        if (tile.goldAnim)
        {
            to.goldAnim = tile.goldAnim;
            to.goldVal = tile.goldVal;
        }

        to.MoveTo(tile.x, tile.y, x, y);
        tile.SetVal(-1);

        tile.goldAnim = null;
        tile.goldVal = 0;
        
        return Mathf.Abs(tile.x - x) + Mathf.Abs(tile.y - y);
    }

    /// <summary>
    /// Neither SetVal redraws, so from's sprite stays visible and slides onto to while to still
    /// shows the old value. The callback then hides from, redraws to at the new value, and only
    /// after that handles gold, effect, sound and score.
    /// </summary>
    int MergeTile(Tile from, Tile to)
    {
        from.SetVal(-1, false);
        int num = to.val + 1;
        to.SetVal(num, false, true);

        // Both tiles' gold is captured and to's link is cleared now, because the callback runs
        // only after the tween ends.
        tk2dSpriteAnimator anim1 = null;
        tk2dSpriteAnimator anim2 = null;
        int goldVal1 = 0;
        int goldVal2 = 0;
        if(to.goldAnim)
        {
            anim2 = to.goldAnim;
            goldVal2 = to.goldVal;
        }
        if (from.goldAnim)
        {
            anim1 = from.goldAnim;
            goldVal1 = from.goldVal;
        }
        to.goldAnim = null;
        to.goldVal = 0;

        // from.goldAnim is still set at this call, so MoveTo carries from's gold icon along; it is
        // cleared only after the call returns.
        from.MoveTo(from.x, from.y, to.x, to.y, () => {
            
            from.UpdateSpr(false);
            to.UpdateSpr(false);

            bool isChanged = false;

            if (anim1 != null)
            {
                RemoveGold(anim1, goldVal1);
                isChanged = true;
            }
            if (anim2 != null)
            {
                RemoveGold(anim2, goldVal2);
                isChanged = true;
            }
            // When neither tile had gold, there is nothing to collect; instead the merged tile
            // gets a chance of new gold.
            if(!isChanged)
            {
                AddGoldIcon(to);
            }

            ShowMergeFx(to);
            RuntimeUtil.Instance.PlaySound(GameController.Instance.soundLevelUp);

            // Score grows by 2 to the new value: two value-3 tiles become 4 and add 16.
            score += to.score;
        });

        if (anim1 != null)
        {
            from.goldAnim = null;
            from.goldVal = 0;
        }

        // The flag stops FindNear from merging this tile again during the same move; Move resets
        // all flags through Prepare.
        to.isJustMerged = true;
        return Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y);
    }

    public void RemoveGold(tk2dSpriteAnimator anim, int goldVal)
    {
        if (anim)
        {
            // The icon floats up one unit over 0.3 s and then deactivates, freeing it in the pool,
            // while the gold is credited at once.
            anim.transform.DOLocalMove(anim.transform.localPosition + new Vector3(0, 1.0f, 0), 0.3f).OnComplete(() => anim.gameObject.SetActive(false));
            Instance.AddGold(goldVal);
        }
    }

    /// <summary>
    /// Walks from the tile's neighbour toward the edge in dir. An equal value that has not just
    /// merged is returned at once as a merge target, an empty cell is remembered and the walk
    /// continues, and any other value stops the walk. Moving LEFT from x=3 over empty x=2 and x=1
    /// to a different value at x=0 returns x=1; a blocked neighbour gives null.
    /// </summary>
    Tile FindNear(Tile tile, DIR dir)
    {
        Tile rs = null;
        if(dir == DIR.DOWN)
        {
            for(int i = tile.y + 1;i < height;i ++)
            {
                Tile next = GetTile(tile.x, i);
                if (tile.val == next.val && !next.isJustMerged)
                {
                    rs = next;
                    break;
                }
                else if (next.val == -1)
                {
                    rs = next;
                }
                else
                {
                    break;
                }
            }
        }
        else if(dir == DIR.UP)
        {
            for (int i = tile.y - 1; i >= 0; i--)
            {
                Tile next = GetTile(tile.x, i);
                if (tile.val == next.val && !next.isJustMerged)
                {
                    rs = next;
                    break;
                }
                else if (next.val == -1)
                {
                    rs = next;
                }
                else
                {
                    break;
                }
            }
        }
        else if (dir == DIR.LEFT)
        {
            for (int i = tile.x - 1; i >= 0; i--)
            {
                Tile next = GetTile(i, tile.y);
                if (tile.val == next.val && !next.isJustMerged)
                {
                    rs = next;
                    break;
                }
                else if (next.val == -1)
                {
                    rs = next;
                }
                else
                {
                    break;
                }
            }
        }
        else if (dir == DIR.RIGHT)
        {
            for (int i = tile.x + 1; i < width; i++)
            {
                Tile next = GetTile(i, tile.y);
                if (tile.val == next.val && !next.isJustMerged)
                {
                    rs = next;
                    break;
                }
                else if (next.val == -1)
                {
                    rs = next;
                }
                else
                {
                    break;
                }
            }
        }

        return rs;
    }

    /// <summary>
    /// Scanning starts at the edge the tiles move toward, so each tile lands after the tiles in
    /// front of it have settled. UP and LEFT scan upward from 0, and DOWN and RIGHT scan downward
    /// from the last index; the outer loop runs over x and the inner loop over y.
    /// </summary>
    void Move(DIR dir)
    {
        int xStep = 1;
        int yStep = 1;
        int xStart = 0;
        int xEnd = this.width;
        int yStart = 0;
        int yEnd = this.height;

        if (dir == DIR.UP)
        {
        }
        else if (dir == DIR.DOWN)
        {
            yStep = -1;
            yStart = this.height - 1;
            yEnd = -1;
        }
        else if (dir == DIR.RIGHT)
        {
            xStep = -1;
            xStart = this.width - 1;
            xEnd = -1;
        }
        else if (dir == DIR.LEFT)
        {
        }

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                Tile unit = cells[i, j];
                // Clears isJustMerged on every tile so each tile may merge once in this move.
                unit.Prepare();
            }
        }
        bool moved = false;
        int maxDist = 0;
        for (int k = xStart; k != xEnd; k += xStep)
        {
            for (int l = yStart; l != yEnd; l += yStep)
            {
                Tile tile = this.GetTile(k, l);
                if (tile.val != -1)
                {
                    Tile to = FindNear(tile, dir);
                    if (to != null)
                    {
                        // An equal value means FindNear returned a merge target; otherwise to is
                        // an empty cell.
                        if (to.val == tile.val)
                        {
                            int dist = MergeTile(tile, to);
                            if (dist > maxDist)
                            {
                                maxDist = dist;
                            }
                        }
                        else
                        {
                            int dist = MoveTile(tile, to.x, to.y);
                            if (dist > maxDist)
                            {
                                maxDist = dist;
                            }
                        }
                        moved = true;
                    }
                }
            }
        }
        if (moved)
        {
            state = MAP_STATE.MOVE;
            RuntimeUtil.Instance.PlaySound(GameController.Instance.soundSlide);
            // When nothing moved, state stays WAIT and no tile is added. Otherwise CreateNew waits
            // maxDist * 0.2 s, e.g. 0.6 s after a three-cell slide whose tween takes 0.3 s.
            Invoke("CreateNew", maxDist * MIN_TOUCH_WIDTH);
        }
    }

    /// <summary>
    /// Adds a tile, reopens input and recomputes level. Success is checked before failure, so
    /// reaching 12 on a full, stuck board still counts as SUCCESS.
    /// </summary>
    void CreateNew()
    {
        SetRandomTile();
        state = MAP_STATE.WAIT;

        UpdateUI();

        if (IsMax())
        {
            state = MAP_STATE.SUCCESS;
        }
        else if (!IsMoveAvailable())
        {
            state = MAP_STATE.FAIL;
        }
    }

    void UpdateUI()
    {
        // The scan starts at 0, so an empty board, or one holding only value 0, gives level 0.
        int max = 0;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                Tile unit = cells[i, j];
                if(max < unit.val)
                {
                    max = unit.val;
                }
            }
        }
        level = max;
    }

    bool IsMax()
    {
        return level == MAX_NUM;
    }

    bool IsMoveAvailable()
    {
        // A move exists if any cell is empty or equals its right or lower neighbour; checking just
        // those two covers every adjacent pair.
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                Tile tile = cells[i, j];
                if (tile.val == -1) return true;

                Tile right = GetTile(j + 1, i);
                if (right != null && tile.val == right.val) return true;

                Tile down = GetTile(j, i + 1);
                if (down != null && tile.val == down.val) return true;
            }
        }

        return false;
    }

    public void AddGold(int val)
    {
        int gold = 0;
        // Size 1 maps to GOLD_1 and size 2 to GOLD_2; any other size pays GOLD_3.
        if (val == 1) gold = GameConfig.GOLD_1;
        else if (val == 2) gold = GameConfig.GOLD_2;
        else gold = GameConfig.GOLD_3;

        mapGold += gold;
        User.Instance.AddGold(gold);
    }

    void OnGUI()
    {
    }
}
