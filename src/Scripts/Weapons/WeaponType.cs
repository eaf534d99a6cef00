// Primaries count up from 0 and secondaries from 100, in loadout order.
public enum WeaponType {
	Primary_Cannon,
	Primary_Chaingun,
	Primary_Shotgun,
	Primary_Flamethrower,
	Primary_PulseRifle,
	Primary_PulseEmitter,
	Primary_Railgun,
	Medium = 50,
	Secondary_Beam = 100,
	Secondary_GrenadeLauncher,
	Secondary_FlareLauncher,
	Secondary_RocketLauncher,
	Secondary_MissileLauncher,
	Secondary_Needler,
	Secondary_TorpedoLauncher,
	Gatling = 200
}
