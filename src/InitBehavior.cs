/*
 * Sets up globals from the screen size, then loads the game.
 */
using UnityEngine;

public class InitBehavior:MonoBehaviour{
	void Awake(){
		G.Initialize(Screen.width,Screen.height);
		G.LoadGame();
	}
}
