public enum GameLevel {
	AsteroidField,
	WaterWorld,
	RobotFactory,
	UnstableSun,
	Hyperspace
}
