/*
 * Holds one board cell: grid coordinates, a value where -1 means empty, an optional gold icon, and
 * the sprite that shows it. Grid coordinates map to isometric local positions. DOTween slides the
 * sprite and its gold icon between cells, or fades the sprite in. Map changes values through
 * SetVal and animates moves through MoveTo.
 */
using DG.Tweening;
using UnityEngine;

public class Tile : MonoBehaviour {

    const float MOVE_DURATION = 0.1f;
    const float ALPHA_DURATION = 0.2f;

    int _x;
    int _y;
    int _val;

    public int prevX;
    public int prevY;

    public tk2dSprite unitSpr;
    public tk2dSpriteAnimator goldAnim;
    public int goldVal;

    /// <summary>
    /// Layout rule: localX = -3 + (x + y), localY = -1.1 + 0.54 * (x - y), and z equals localY. For
    /// example, cell (1, 2) sits at (0, -1.64, -1.64).
    /// </summary>
    float difx = 1f;
    float dify = 0.54f;
    float startx = -3f;
    float starty = -1.1f;

    /// <summary>
    /// Map.MergeTile sets this flag, and Prepare clears it before each move.
    /// </summary>
    public bool isJustMerged;

	public Tile()
    {
    }

    public void Create(int x, int y, int val)
    {
        _x = x;
        _y = y;
        _val = val;

        UpdateLoc();
        UpdateSpr(false);
    }

    public void Debug()
    {
    }

    public void Prepare()
    {
        isJustMerged = false;
    }

    public int val { get { return _val; } }
    public int score
    {
        get
        {
            // Empty tiles and value 0 score 0; any other value scores 2 to that value, so 5 gives
            // 32.
            if (_val == -1 || _val == 0) return 0;
            return (int)Mathf.Pow(2, _val);
        }
    }

    public void UpdateSpr(bool showAlphaTween)
    {
        // set img sprite with label
        if (_val == -1)
        {
            unitSpr.gameObject.SetActive(false);
            return;
        }
        else
        {
            unitSpr.gameObject.SetActive(true);
        }

        // The sprite name is knight_ plus the value in two digits, e.g. knight_07. UpdateLoc then
        // snaps the sprite back to its cell, undoing any tween offset.
        string numStr = string.Format("knight_{0:D2}", _val);
        unitSpr.SetSprite(GameController.Instance.CurSC.spriteCollection, numStr);
        UpdateLoc();

        if (showAlphaTween)
        {
            // add alpha tween
            unitSpr.color = new Color(1, 1, 1, 0);
            // The fade starts from full transparency and reaches full opacity over 0.2 s.
            DOTween.To(() => {
                return unitSpr.color;
            }, x => {
                unitSpr.color = x;
            }, new Color(1, 1, 1, 1), ALPHA_DURATION);
        }
    }

    public void UpdateLoc()
    {
        float x1 = startx + difx * (x + y);
        float y1 = starty + dify * (x - y);
        float z1 = y1;
        unitSpr.transform.localPosition = new Vector3(x1, y1, z1);
    }

    public int x { get { return _x; } }
    public int y { get { return _y; } }

    /// <summary>
    /// With updateSpr false only the value changes, so the sprite stays as it is while an animation
    /// is still running.
    /// </summary>
    public void SetVal(int val, bool updateSpr = true, bool showAlphaTween = true)
    {
        _val = val;

        if (updateSpr)
        {
            UpdateSpr(showAlphaTween);
        }
    }

    /// <summary>
    /// Snaps the sprite, and the gold icon if there is one, to cell (x1, y1), then tweens both to
    /// (x2, y2) at 0.1 s per cell of Manhattan distance, e.g. 0.3 s for three cells. onMerge runs
    /// when the sprite tween completes.
    /// </summary>
    public void MoveTo(int x1, int y1, int x2, int y2, TweenCallback onMerge = null)
    {
        float lx1 = startx + difx * (x1 + y1);
        float ly1 = starty + dify * (x1 - y1);
        float lz1 = ly1;
        unitSpr.transform.localPosition = new Vector3(lx1, ly1, lz1);

        if (goldAnim)
        {
            goldAnim.transform.localPosition = unitSpr.transform.localPosition + Map.goldLocalPos;
        }

        float lx2 = startx + difx * (x2 + y2);
        float ly2 = starty + dify * (x2 - y2);
        float lz2 = ly2;
        float duration = MOVE_DURATION * (Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2));
        
        if(onMerge != null)
        {
            unitSpr.transform.DOLocalMove(new Vector3(lx2, ly2, lz2), duration).OnComplete(onMerge);
        }
        else
        {
            unitSpr.transform.DOLocalMove(new Vector3(lx2, ly2, lz2), duration);
        }

        if (goldAnim)
        {
            goldAnim.transform.DOLocalMove(new Vector3(lx2, ly2, lz2) + Map.goldLocalPos, duration);
        }
    }

    /// <summary>
    /// Changes only the coordinates; the sprite does not move until UpdateLoc or UpdateSpr runs.
    /// </summary>
    public void SetXY(int x, int y)
    {
        _x = x;
        _y = y;
    }
}
