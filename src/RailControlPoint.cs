using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A rail stop: its events fire when the camera arrives, and its size and speed apply to the
/// segment leading to it.
/// </summary>
public class RailControlPoint : MonoBehaviour
{

    // Inspector
    [Header("Callbacks")]
    public UnityEvent[] onEnterCB;                  // Eventos que ocurren al entrar a este punto 
    [Header("Properties")]
    public float orthoSize = 7f;                    // Tamaño de cámara a lerpear
    /// <summary>
    /// Units per frame, also used as the arrival distance.
    /// </summary>
    public float speed = 1f;                        // Velocidad de la cámara hacia el traspaso de este punto y el siguiente de control

    public void InvokeEvents() {
        for (int i = 0; i < onEnterCB.Length; i++)
            if (onEnterCB != null)
                onEnterCB[i].Invoke();
    }


}
