namespace AnimationOrTween
{
	/// <summary>
	/// List of common triggers that can be used to activate playback of tweens.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Plain triggers fire on any change of state; the True and False variants fire only on
		/// that state.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
