using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This is for options stored as enums. The number of toggles should match the elements of the corresponding enum.
/// </summary>
public class EnumToggleRow : OptionsListRow
{
	#region Fields

	/// <summary>
	/// Index of the toggle currently on. Starts at 0 and must stay within Toggles.
	/// </summary>
	private int activeToggleIndex;

	public System.Collections.Generic.List<Toggle> Toggles = new System.Collections.Generic.List<Toggle>();

	#endregion

	#region Constructors

	public EnumToggleRow() : base()
	{
	}

	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		if (Toggles.Count == 0)
		{
			return;
		}

		foreach (Toggle t in Toggles)
		{
			// Any toggle change rescans for the first toggle that is on; the new bool value is
			// ignored.
			t.onValueChanged.AddListener((bool b) => { OnToggleValueChanged(); });
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (MyMenu == OptionMenu.CustomizableOptions)
		{
			// Shows the current preset on enable; the sender is passed as null.
			OnPresetChanged(null, OptionsManager.Instance.CurrentCustomOptions);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnPresetChanged(OptionsManager optionsManager, CustomizableOptions newOptions)
	{
		// Don't bother updating this if we aren't the custom option screen.
		if (MyMenu != OptionMenu.CustomizableOptions)
		{
			return;
		}

		// First we need to update the toggle index so that the next system knows which toggles are on and which are off.
		UpdateCustomOptionUI(newOptions);

		// The toggles are synced before editability is decided, and the base handler runs last.
		if (newOptions.CanBeEdited)
		{
			EnableSelection();
		}
		else
		{
			DisableSelection();
		}

		base.OnPresetChanged(optionsManager, newOptions);
	}

	public override bool DisableSelection()
	{
		// Returns false for rows marked AlwaysActive, which stay editable.
		if (base.DisableSelection())
		{
			return true;
		}

		return false;
	}

	public override void EnableSelection()
	{
		base.EnableSelection();
	}

	/// <summary>
	/// Updates the custom option UI.
	/// This has to be done separately than other menus due to the nature of how toggles work.
	/// </summary>
	/// <param name="newOptions">New options.</param>
	private void UpdateCustomOptionUI(CustomizableOptions newOptions)
	{
		switch (MyCustomOption)
		{
			case CustomizableOptions.Option.PowerupMode:
				break;
			case CustomizableOptions.Option.FriendlyFire:
				// Only FriendlyFire and EnemyAmount drive the toggles; every other option leaves
				// them untouched.
				SetToggleOnPresetChange((int)newOptions.FriendlyFire);
				break;
			case CustomizableOptions.Option.EnemyDurability:
				break;
			case CustomizableOptions.Option.EnemyAmount:
				// EnemyAmount is shifted by one: value 1 selects toggle 0.
				SetToggleOnPresetChange((int)newOptions.EnemyAmount - 1);
				break;
			case CustomizableOptions.Option.EnemyDropChance:
				break;
			case CustomizableOptions.Option.ResourceMultiplier:
				break;
			case CustomizableOptions.Option.BossSpawnFrequency:
				break;
			case CustomizableOptions.Option.ExplosionDamage:
				break;
			case CustomizableOptions.Option.EnemyFireRateMultiplier:
				break;
			case CustomizableOptions.Option.PlayerFireRateMultiplier:
				break;
			case CustomizableOptions.Option.PlayerDamageMultiplier:
				break;
			case CustomizableOptions.Option.RandomEnemyWaves:
				break;
			case CustomizableOptions.Option.UpgradeStore:
				break;
			case CustomizableOptions.Option.EnemiesDropPowerUps:
				break;
			case CustomizableOptions.Option.EnemiesDropBoosts:
				break;
			case CustomizableOptions.Option.HardcoreMode:
				break;
			case CustomizableOptions.Option.IronManMode:
				break;
		}
	}

	protected override void Update()
	{
		if (Toggles.Count == 0)
		{
			return;
		}

		// Make sure we have our controller and are selected.
		if (GameManager.GlobalEventSystem.currentSelectedGameObject != gameObject)
		{
			// Input applies only while this row is the event system's selected object.
			return;
		}

		// Switch values.
		if (InControl.InputManager.MasterDevice.Action1.WasReleased)
		{
			// Confirm wraps past the last toggle, while left and right stop at the ends.
			NextToggle(true);
		}
		else if (InControl.InputManager.MasterDevice.Direction.Right.WasPressed)
		{
			NextToggle(false);
		}
		else if (InControl.InputManager.MasterDevice.Direction.Left.WasPressed)
		{
			PreviousToggle(false);
		}
	}

	private void OnToggleValueChanged()
	{
		for (int i = 0; i < Toggles.Count; ++i)
		{
			if (Toggles[i].isOn)
			{
				activeToggleIndex = i;
				break;
			}
		}
	}

	/// <summary>
	/// Turns off the active toggle and turns on the toggle at the given index, unless it is already on.
	/// </summary>
	/// <param name="index">Index of the toggle to turn on.</param>
	private void SetToggleOnPresetChange(int index)
	{
		// index must lie within Toggles. Does nothing when the target toggle is already on.
		if (Toggles.Count == 0 || Toggles[activeToggleIndex] == null || Toggles[index].isOn)
		{
			return;
		}

		// Turning the old toggle off and the new one on each fires OnToggleValueChanged, which
		// ends on the new index.
		Toggles[activeToggleIndex].isOn = false;

		activeToggleIndex = index;
		Toggles[activeToggleIndex].isOn = true;
	}

	/// <summary>
	/// Changes the current toggle to the previous.
	/// </summary>
	/// <param name="wrapAround">If set to <c>true</c> wrap around.</param>
	private void PreviousToggle(bool wrapAround)
	{
		Toggles[activeToggleIndex].isOn = false;

		if (activeToggleIndex == 0)
		{
			if (wrapAround)
			{
				activeToggleIndex = Toggles.Count - 1;
			}
			else
			{
				return;
			}
		}
		else
		{
			activeToggleIndex--;
		}

		Toggles[activeToggleIndex].isOn = true;
	}

	/// <summary>
	/// Changes the current toggle to the next.
	/// </summary>
	/// <param name="wrapAround">If set to <c>true</c> wrap around.</param>
	private void NextToggle(bool wrapAround)
	{
		Toggles[activeToggleIndex].isOn = false;

		if (activeToggleIndex == Toggles.Count - 1)
		{
			if (wrapAround)
			{
				activeToggleIndex = 0;
			}
			else
			{
				return;
			}
		}
		else
		{
			activeToggleIndex++;
		}

		Toggles[activeToggleIndex].isOn = true;
	}

	#endregion
}
