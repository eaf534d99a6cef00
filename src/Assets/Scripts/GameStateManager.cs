/*
 * Empty singleton component that adds no fields or behaviour beyond its Singleton base.
 */
using UnityEngine;
using InControl;

public class GameStateManager : Singleton<GameStateManager> {
}
