// Stand-in for InControl (input device library, not available here): a keyboard device built from the project's KeyboardProfile and gamepads the host attaches, updated once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		Action1, Action2, Action3, Action4, LeftBumper, RightBumper, LeftTrigger, RightTrigger,
		LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown, RightStickLeft, RightStickRight, RightStickUp, RightStickDown,
		DPadLeft, DPadRight, DPadUp, DPadDown, Start, Menu, Back, Select
	}

	public class InputControl
	{
		internal bool raw;
		bool down, was;
		public bool IsPressed { get { return down; } }
		public bool WasPressed { get { return down && !was; } }
		public bool WasReleased { get { return !down && was; } }
		internal void Commit() { was = down; down = raw; }
		public static implicit operator bool(InputControl control) { return control.IsPressed; }
	}

	public class TwoAxisInputControl
	{
		public readonly InputControl Left = new InputControl(), Right = new InputControl(), Up = new InputControl(), Down = new InputControl();
		public float X { get { return (Right.IsPressed ? 1f : 0f) - (Left.IsPressed ? 1f : 0f); } }
		public float Y { get { return (Up.IsPressed ? 1f : 0f) - (Down.IsPressed ? 1f : 0f); } }
		internal void Commit(bool left, bool right, bool up, bool down)
		{
			Left.raw = left; Right.raw = right; Up.raw = up; Down.raw = down;
			Left.Commit(); Right.Commit(); Up.Commit(); Down.Commit();
		}
	}

	public class UnityKeyCodeSource
	{
		readonly KeyCode[] keyCodes;
		public UnityKeyCodeSource(params KeyCode[] keyCodes) { this.keyCodes = keyCodes; }
		internal bool IsDown()
		{
			foreach (KeyCode key in keyCodes)
				if (Input.GetKey(key)) return true;
			return false;
		}
	}

	public class InputControlMapping
	{
		public string Handle;
		public InputControlType Target;
		public UnityKeyCodeSource Source;
	}

	public class UnityInputDeviceProfile
	{
		public string Name;
		public string Meta;
		public string[] SupportedPlatforms;
		public float Sensitivity;
		public float LowerDeadZone;
		public float UpperDeadZone;
		public InputControlMapping[] ButtonMappings;
		public InputControlMapping[] AnalogMappings;
	}

	public class InputDevice
	{
		static readonly InputControlType[] buttons = { InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4,
			InputControlType.LeftBumper, InputControlType.RightBumper, InputControlType.LeftTrigger, InputControlType.RightTrigger,
			InputControlType.Start, InputControlType.Menu, InputControlType.Back, InputControlType.Select };
		readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
		readonly List<InputControlMapping> mappings = new List<InputControlMapping>();
		readonly bool isKeyboard;

		public string Name { get; private set; }
		public string Meta { get; private set; }
		public bool Active = true;
		public readonly InputControl AnyButton = new InputControl();
		public readonly TwoAxisInputControl Direction = new TwoAxisInputControl();
		public readonly TwoAxisInputControl RightStick = new TwoAxisInputControl();

		internal InputDevice(string name, string meta, UnityInputDeviceProfile profile)
		{
			Name = name;
			Meta = meta;
			foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
				controls[type] = new InputControl();
			if (profile == null) return;
			isKeyboard = true;
			if (profile.ButtonMappings != null) mappings.AddRange(profile.ButtonMappings);
			if (profile.AnalogMappings != null) mappings.AddRange(profile.AnalogMappings);
		}

		public InputControl Action1 { get { return controls[InputControlType.Action1]; } }
		public InputControl Action2 { get { return controls[InputControlType.Action2]; } }
		public InputControl Action3 { get { return controls[InputControlType.Action3]; } }
		public InputControl Action4 { get { return controls[InputControlType.Action4]; } }
		public InputControl LeftBumper { get { return controls[InputControlType.LeftBumper]; } }
		public InputControl RightBumper { get { return controls[InputControlType.RightBumper]; } }
		public InputControl LeftTrigger { get { return controls[InputControlType.LeftTrigger]; } }
		public InputControl RightTrigger { get { return controls[InputControlType.RightTrigger]; } }
		public bool MenuWasPressed { get { return controls[InputControlType.Start].WasPressed || controls[InputControlType.Menu].WasPressed; } }
		public bool IsMaster { get { return this == InputManager.MasterDevice; } }

		public InputControl GetControl(InputControlType controlType) { return controls[controlType]; }

		public void SetControl(InputControlType control, bool down) { controls[control].raw = down; }

		public void Vibrate(float intensity) { }

		bool Raw(InputControlType type) { return controls[type].raw; }

		// Returns whether any control went down this frame.
		internal bool Update()
		{
			if (isKeyboard)
			{
				foreach (InputControlMapping mapping in mappings) controls[mapping.Target].raw = false;
				foreach (InputControlMapping mapping in mappings)
					if (mapping.Source != null && mapping.Source.IsDown()) controls[mapping.Target].raw = true;
			}
			bool any = false, pressed = false;
			foreach (InputControlType type in buttons) any |= Raw(type);
			AnyButton.raw = any;
			AnyButton.Commit();
			foreach (InputControl control in controls.Values)
			{
				control.Commit();
				pressed |= control.WasPressed;
			}
			Direction.Commit(Raw(InputControlType.LeftStickLeft) || Raw(InputControlType.DPadLeft), Raw(InputControlType.LeftStickRight) || Raw(InputControlType.DPadRight),
				Raw(InputControlType.LeftStickUp) || Raw(InputControlType.DPadUp), Raw(InputControlType.LeftStickDown) || Raw(InputControlType.DPadDown));
			RightStick.Commit(Raw(InputControlType.RightStickLeft), Raw(InputControlType.RightStickRight), Raw(InputControlType.RightStickUp), Raw(InputControlType.RightStickDown));
			return pressed;
		}
	}

	public class InputManager
	{
		public enum DeviceClass { Keyboard, Controller }

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;
		public static event Action OnMasterDeviceChanged;

		public static readonly List<InputDevice> Devices = new List<InputDevice>();
		public static InputDevice ActiveDevice { get; private set; }
		static readonly Dictionary<int, InputDevice> pads = new Dictionary<int, InputDevice>();
		static readonly InputDevice keyboard;
		static InputDevice masterDevice;

		static InputManager()
		{
			UnityInputDeviceProfile profile = FindProfile("Keyboard");
			keyboard = new InputDevice(profile != null ? profile.Name : "Keyboard", profile != null ? profile.Meta : "Keyboard", profile ?? new UnityInputDeviceProfile());
			Devices.Add(keyboard);
			ActiveDevice = keyboard;
			Engine.FrameStarted += Update;
			Engine.Resetting += Reset;
		}

		// A new run of the player: only the keyboard, no master, no listeners.
		static void Reset()
		{
			Devices.RemoveAll(d => d != keyboard);
			pads.Clear();
			ActiveDevice = keyboard;
			masterDevice = null;
			OnDeviceAttached = OnDeviceDetached = null;
			OnMasterDeviceChanged = null;
		}

		static UnityInputDeviceProfile FindProfile(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type type in types)
				{
					if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(UnityInputDeviceProfile)) || type.GetConstructor(Type.EmptyTypes) == null) continue;
					UnityInputDeviceProfile profile = (UnityInputDeviceProfile)Activator.CreateInstance(type);
					if (profile.Name == name) return profile;
				}
			}
			return null;
		}

		public static InputDevice MasterDevice
		{
			get { return masterDevice; }
			set
			{
				if (masterDevice == value) return;
				masterDevice = value;
				if (OnMasterDeviceChanged != null) OnMasterDeviceChanged();
			}
		}

		public static DeviceClass MasterDeviceClass { get { return masterDevice == keyboard ? DeviceClass.Keyboard : DeviceClass.Controller; } }

		// Host-facing: gamepad n, attached on first call.
		public static InputDevice AttachPad(int n)
		{
			InputDevice pad;
			if (pads.TryGetValue(n, out pad)) return pad;
			pad = new InputDevice("Gamepad " + n, "Gamepad " + n, null);
			pads[n] = pad;
			Devices.Add(pad);
			if (OnDeviceAttached != null) OnDeviceAttached(pad);
			return pad;
		}

		static void Update()
		{
			foreach (InputDevice device in Devices)
				if (device.Update()) ActiveDevice = device;
		}
	}
}
