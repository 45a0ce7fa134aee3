namespace AnimationOrTween
{
	/// <summary>
	/// What kind of action should the animation perform when you activate a button?
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values are signed so a direction can multiply a playback step; Toggle picks a side from
		/// hover state.
		/// </summary>
		Reverse = -1,	// Play it backwards
		Toggle = 0,		// Toggle depending on whether you're hovering over the object or not
		Forward = 1,	// Play the animation normally
	}
	
	/// <summary>
	/// What to do when the animation gets disabled.
	/// </summary>
	
	public enum DisableCondition
	{
		/// <summary>
		/// Matches the Direction values, so the disable check can compare against the direction
		/// that just finished.
		/// </summary>
		DisableAfterReverse = -1,	// The animation will be disabled after playing in reverse
		DoNotDisable = 0,
		DisableAfterForward = 1,	// The animation will be disabled after playing normally
	}

	/// <summary>
	/// What to do when the object with the animation gets enabled?
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// EnableThenPlay is implicitly 1.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay,
	}
}
