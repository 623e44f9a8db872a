/*
 * Exposes a parameterless Initialize method whose body is empty.
 */
using UnityEngine;

public class MenuObjectOptionsControls : MonoBehaviour {

    public void Initialize() {

    }
}
