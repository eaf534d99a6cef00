public enum CardShopDirection {
	None,
	Up,
	Down,
	Left,
	Right
}
