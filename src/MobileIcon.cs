/*
 * Mobile variant of the lobby icon: it adds an animator keyed by game id, a text showing the level
 * needed to unlock the game, and separate hover sounds for locked and unlocked icons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MobileIcon : Icon
{
    [Header("Lock")]
    public Text LockText;
    public AudioSource OnLockedHoverSound;
    public Animator IconAnim;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Applies the game id again when the object is re-enabled after SetInfo has bound a game.
        if (_iconGameName != GameName.None && IconAnim) IconAnim.SetInteger("GameId", (int)_iconGameName);
    }

    public override bool SetInfo(GameName name)
    {
        // For a coming-soon game the base returns false and the animator is switched off; this
        // override returns true in both cases.
        if (base.SetInfo(name))
        {
            if (IconAnim)
            {
                IconAnim.SetInteger("GameId", (int)_iconGameName);
            }
            _iconImage.sprite = ResourcesHolder.GetCurrentIcon(name, false);
        }
        else if (IconAnim)
        {
            IconAnim.enabled = false;
        }
        return true;
    }

    protected override void CheckIconLock()
    {
        // Skips unbound icons and coming-soon icons, whose lock panel the base has already
        // destroyed.
        if(_iconGameName == GameName.None || IsComingSoon()) return;
        base.CheckIconLock();
        if(!MenuModel.Instance.OpenedSlots.Contains(_iconGameName))
        {
            // SlotsLevels is keyed by the game id as a string; for example, game 7 looks up "7".
            LockText.text = string.Format("{0}", MenuModel.Instance.SlotsLevels[((int)_iconGameName).ToString()]);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if(_isLocked)
        {
            OnLockedHoverSound.Play();
        }
        else
        {
           OnHoverSound.Play();
        }
    }
}
