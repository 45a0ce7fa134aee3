using UnityEngine;
using UnityEngine.UI;

// The hero's panel at the top left; the hero ignores touches over it.
public class HeroProperties : MonoBehaviour
{
	public static HeroProperties Instance { get; private set; }

	public Image spellIcon;
	// One icon per spell, in the hero's spell order.
	public Sprite[] spellIcons;

	private void Awake ()
	{
		Instance = this;
	}

	public void ShiftIcons (int currentSpell)
	{
		spellIcon.sprite = spellIcons [currentSpell];
	}

	// Called by the panel's spell button.
	public void SpellButton ()
	{
		HeroController.Instance.UpdateSpell ();
	}
}
