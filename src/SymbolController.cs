/*
 * Holds the state of one board symbol: its grid position, its sprite, its special kinds (lock,
 * bomb, joker, cone) and a bit flag of crusher powers, together with the pooled overlay objects
 * that show them. CopyFrom moves another symbol's state onto this one, replacing this symbol's
 * overlays with fresh pooled ones placed at its own position. PlayExitAnim and ClearExtrasData
 * reset the state and hand the overlays back to their pools by deactivating them. The crusher
 * queries each test one bit of extrasFlag, which SetBit sets.
 */
using System.Collections;
using UnityEngine;

public class SymbolController : MonoBehaviour
{
    /// <summary>
    /// These are bit positions in extrasFlag, not flag values: ROW is bit 0 (value 1) and BOMB is
    /// bit 7 (value 128).
    /// </summary>
    public const short ROW_CRUSHER_INDEX = 0;
    public const short COL_CRUSHER_INDEX = 1;
    public const short SAME_CRUSHER_INDEX = 2;
    public const short FIRST_DIAG_CRUSHER_INDEX = 3;
    public const short SECOND_DIAG_CRUSHER_INDEX = 4;
    public const short RANGE_CRUSHER_INDEX = 5;
    public const short RANDOMPOS_CRUSHER_INDEX = 6;

    public const short BOMB_CRUSHER_INDEX = 7;

    [SerializeField] SpriteRenderer sprRenderer;
    [SerializeField] Animator anim;


    int spriteIndex;
    /// <summary>
    /// Crusher overlay objects shown on this symbol; CopyFrom draws entry i with the sprite chosen
    /// by crusherIndexes[i].
    /// </summary>
    ArrayList extras;
    GameObject extrasLockObject;
    GameObject extrasCaneObject;
    int col, row;
    int extrasFlag;
    bool isLocked;
    bool visited;
    bool isJoker;
    bool isBomb;
    bool isCone;
    int[] crusherIndexes;

    /// <summary>
    /// Defaults to 1, and nothing here resets it, ClearExtrasData included.
    /// </summary>
    int crushRange = 1;

    public Animator Anim { get => anim; }
    public bool IsBomb { get => isBomb; set => isBomb = value; }
    public bool IsJoker { get => isJoker; set => isJoker = value; }
    public bool IsCone { get => isCone; set => isCone = value; }
    public int CrushRange { get => crushRange; set => crushRange = value; }
    public bool Visited { get => visited; set => visited = value; }
    public GameObject ExtrasLockObject { get => extrasLockObject; set => extrasLockObject = value; }
    public GameObject ExtrasCaneObject { get => extrasCaneObject; set => extrasCaneObject = value; }
    public ArrayList Extras { get => extras; set => extras = value; }
    public int ExtrasFlag { get => extrasFlag; set => extrasFlag = value; }
    public int Col { get => col; set => col = value; }
    public int Row { get => row; set => row = value; }
    public int SpriteIndex { get => spriteIndex; set => spriteIndex = value; }
    public SpriteRenderer Renderer { get => sprRenderer; set => sprRenderer = value; }
    public int[] CrusherIndexes { get => crusherIndexes; set => crusherIndexes = value; }

    /// <summary>
    /// Each pool must yield an object whenever the source has the matching overlay, since every
    /// result is used without a null check. This covers the lock pool, the extras pool and
    /// gameController's cane pool. controller.crusherIndexes must also hold at least as many
    /// entries as controller.extras.
    /// </summary>
    public void CopyFrom(SymbolController controller, NewObjectPoolerScript extraLockPooler, NewObjectPoolerScript extrasSymbolsPooler, GameController gameController)
    {
        this.col = controller.col;
        this.row = controller.row;
        this.spriteIndex = controller.spriteIndex;
        this.sprRenderer.sprite = controller.sprRenderer.sprite;
        this.extrasFlag = controller.extrasFlag;
        // The array is shared by reference, so both symbols see later changes to its entries.
        this.crusherIndexes = controller.crusherIndexes;
        this.isLocked = controller.isLocked;
        this.isBomb = controller.isBomb;
        this.isJoker = controller.isJoker;
        this.isCone = controller.isCone;
        if (controller.extrasLockObject != null)
        {
            // The old lock is freed before a new one is taken, so the pool may hand back that same
            // object.
            ClearLockExtraObject();
            GameObject obj = extraLockPooler.GetPooledObject();
            obj.SetActive(true);
            // The lock is placed at this symbol's position but, unlike the cane and crusher
            // overlays, it is not parented to this symbol.
            obj.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
            extrasLockObject = obj;
        }
        else if (this.extrasLockObject != null)
        {
            ClearLockExtraObject();
        }
        if (controller.extrasCaneObject != null)
        {
            ClearCaneExtraObject();
            GameObject cane = gameController.candyCaneSymbolsPooler.GetPooledObject();
            cane.SetActive(true);
            cane.transform.SetParent(this.gameObject.transform);
            cane.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
            // Only rotation is copied from the source overlay; position comes from this symbol.
            cane.transform.rotation = controller.extrasCaneObject.transform.rotation;
            extrasCaneObject = cane;
        }
        else if (this.extrasCaneObject != null)
        {
            ClearCaneExtraObject();
        }

        if (controller.extras != null)
        {
            // Only the old crusher overlays are freed; the lock and cane just given stay.
            ClearCrusherExtraObjects();
            if (this.extras == null)
            {
                this.extras = new ArrayList();
            }
            for (int i = 0; i < controller.extras.Count; i++)
            {
                GameObject obj = (GameObject)controller.extras[i];
                GameObject symbol = extrasSymbolsPooler.GetPooledObject();
                symbol.SetActive(true);
                symbol.transform.SetParent(this.gameObject.transform);
                symbol.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
                symbol.transform.rotation = obj.transform.rotation;
                ((SpriteRenderer)symbol.GetComponent<Renderer>()).sprite = gameController.ExtrasSprites[controller.crusherIndexes[i]];
                symbol.GetComponent<Animator>().enabled = true;
                extras.Add(symbol);
            }

        }
        else if (this.extras != null)
        {
            ClearExtraObjects();
            this.extras = null;
        }


    }

    public void PlayHitAnim()
    {
        anim.enabled = true;
        anim.SetTrigger("hit");
    }

    public void PlayExitAnim()
    {
        anim.enabled = true;
        anim.SetTrigger("remove");
        // State is reset right after the remove animation starts, so the overlays vanish at once
        // instead of playing out with it.
        ClearExtrasData();
    }

    /// <summary>
    /// Grid position, sprite, crusherIndexes and crushRange are kept; only the flags and the
    /// overlays are reset.
    /// </summary>
    public void ClearExtrasData()
    {
        this.Visited = false;
        this.IsLocked = false;
        this.IsBomb = false;
        this.IsJoker = false;
        this.IsCone = false;
        this.extrasFlag = 0;
        ClearExtraObjects();
    }

    public void ClearExtraObjects()
    {
        ClearCrusherExtraObjects();
        ClearCaneExtraObject();
        ClearLockExtraObject();

    }

    public void ClearCrusherExtraObjects()
    {
        if (extras != null)
        {
            foreach (GameObject symbol in extras)
            {
                // The animator is turned off before deactivation, and CopyFrom turns it back on
                // when it reuses an overlay.
                symbol.GetComponent<Animator>().enabled = false;
                symbol.SetActive(false);
            }
            // The list itself is emptied but kept, so extras stays non-null after a clear.
            extras.Clear();
        }
    }

    public void ClearLockExtraObject()
    {
        if (extrasLockObject != null)
        {
            extrasLockObject.SetActive(false);
            extrasLockObject = null;
        }
    }

    public void ClearCaneExtraObject()
    {
        if (extrasCaneObject != null)
        {
            extrasCaneObject.SetActive(false);
            extrasCaneObject = null;
        }
    }

    public bool IsLocked { get => isLocked; set => isLocked = value; }

    public bool isSameCrusher()
    {
        return IsBitSet(SAME_CRUSHER_INDEX);
    }

    public bool isRowCrusher()
    {
        return IsBitSet(ROW_CRUSHER_INDEX);
    }

    public bool isColCrusher()
    {
        return IsBitSet(COL_CRUSHER_INDEX);
    }

    public bool isFirstDiagCrusher()
    {
        return IsBitSet(FIRST_DIAG_CRUSHER_INDEX);
    }
    public bool isSecondDiagCrusher()
    {
        return IsBitSet(SECOND_DIAG_CRUSHER_INDEX);
    }

    public bool isRangeCrusher()
    {
        return IsBitSet(RANGE_CRUSHER_INDEX);
    }

    public bool isBombCrusher()
    {
        return IsBitSet(BOMB_CRUSHER_INDEX);
    }

    public bool isRandomPosCrusher()
    {
        return IsBitSet(RANDOMPOS_CRUSHER_INDEX);
    }

    /// <summary>
    /// True when any crusher bit is set; e.g. a flag of 5 (bits 0 and 2) means a row crusher and a
    /// same crusher.
    /// </summary>
    public bool HasCrusherExtras()
    {
        return extrasFlag > 0;
    }

    /// <summary>
    /// With extrasFlag 132 (128 + 4), IsBitSet(7) and IsBitSet(2) are true and IsBitSet(0) is
    /// false.
    /// </summary>
    public bool IsBitSet(int pos)
    {
        return ((extrasFlag & (1 << (pos))) != 0);
    }

    public void SetBit(int pos)
    {
        // pos is masked to 0–31, so SetBit(33) sets bit 1. C# masks an int shift count the same
        // way, so IsBitSet gives the same result for such values.
        extrasFlag |= 1 << (pos & 31);
    }


}
