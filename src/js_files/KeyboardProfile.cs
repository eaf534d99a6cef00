/*
 * Maps keyboard keys and mouse buttons onto InControl's gamepad controls, so game code can read
 * melee, superweapon, weapon toggles, firing and movement the same way it reads a controller. Each
 * mapping lists one or more keys, and any of them drives the target. The four move mappings turn
 * key presses into left-stick directions. KeyboardProfileWASD declares no mappings of its own.
 */
using System;
using InControl;
using UnityEngine;

public class KeyboardProfile : UnityInputDeviceProfile
{
	public KeyboardProfile()
	{
		Name = "Keyboard";
		Meta = "Keyboard profile One.";
		SupportedPlatforms = new[]
		{
			"Windows",
			"Mac",
			"Linux"
		};
		Sensitivity = 0.3f;
        // A lower dead zone of 0 and an upper one of 1 mean a held key reads as full input.
        LowerDeadZone = 0.0f;
        UpperDeadZone = 1.0f;
        // Buttons become gamepad actions, bumpers and triggers; for example, the left mouse button
        // acts as the right trigger.
        ButtonMappings = new []
		{
			new InputControlMapping
			{
				Handle = "Melee",
                Target = InputControlType.Action1,
                Source = new UnityKeyCodeSource( new[] { KeyCode.Return, KeyCode.Space } )
            },
            new InputControlMapping
            {
                Handle = "Superweapon",
                Target = InputControlType.Action2,
                Source = new UnityKeyCodeSource( new[] { KeyCode.LeftShift, KeyCode.Escape } )
            },
			new InputControlMapping
			{
				Handle = "Special Melee",
				Target = InputControlType.Action3,
                Source = new UnityKeyCodeSource( new[] { KeyCode.Mouse2, KeyCode.LeftControl } )
			},
			new InputControlMapping
			{
				Handle = "Action",
				Target = InputControlType.Action4,
				Source = new UnityKeyCodeSource( new[] { KeyCode.E } )
			},
            new InputControlMapping
            {
                Handle = "Toggle Primary",
                Target = InputControlType.RightBumper,
                Source = new UnityKeyCodeSource( new[] { KeyCode.Z } )
            },
            new InputControlMapping
            {
                Handle = "Toggle Secondary",
                Target = InputControlType.LeftBumper,
                Source = new UnityKeyCodeSource( new[] { KeyCode.X } )
            },
            new InputControlMapping
            {
                Handle = "Fire Primary",
                Target = InputControlType.RightTrigger,
                Source = new UnityKeyCodeSource( new[] { KeyCode.Mouse0 } )
            },
            new InputControlMapping
            {
                Handle = "Fire Secondary",
                Target = InputControlType.LeftTrigger,
                Source = new UnityKeyCodeSource( new[] { KeyCode.Mouse1 } )
            }
		};
		// Digital keys drive the left stick, so opposite keys such as A and D push opposite halves
		// of the same axis.
		AnalogMappings = new[]
		{
			new InputControlMapping
			{
				Handle = "Move Left",
				Target = InputControlType.LeftStickLeft,
                Source = new UnityKeyCodeSource( new[] { KeyCode.A, KeyCode.LeftArrow } )
			},
			new InputControlMapping
			{
				Handle = "Move Right",
				Target = InputControlType.LeftStickRight,
                Source = new UnityKeyCodeSource( new[] { KeyCode.D, KeyCode.RightArrow } )
			},
			new InputControlMapping
			{
				Handle = "Move Down",
				Target = InputControlType.LeftStickDown,
                Source = new UnityKeyCodeSource( new[] { KeyCode.S, KeyCode.DownArrow } )
			},
			new InputControlMapping
			{
				Handle = "Move Up",
				Target = InputControlType.LeftStickUp,
                Source = new UnityKeyCodeSource( new[] { KeyCode.W, KeyCode.UpArrow } )
			}
		};
	}
}

public class KeyboardProfileWASD : UnityInputDeviceProfile { }
