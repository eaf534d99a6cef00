/// <summary>
/// Allows us to set resource label.
/// </summary>
public class GauntletResourceLabel : SwitchableLabel
{
	#region Constructors

	/// <summary>
	/// Adds no behaviour of its own; all label switching comes from SwitchableLabel.
	/// </summary>
	public GauntletResourceLabel() : base()
	{
	}

	#endregion
}
