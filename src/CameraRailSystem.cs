using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves Camera.main along controlPoints once activator turns on, lerping orthographic size per
/// segment, then hands control back to CameraMovement.
/// </summary>
public class CameraRailSystem : MonoBehaviour {

    #region Vars
    // Inspector
    [Header("Trigger")]
    public Trigger activator;              // El trigger que activará el sistema de raíles
    public Trigger finishTrigger;          // Referencia a un posible trigger que se activará en el último punto de raíl 
    [Header("Rooms")]
    public Room startingRoom;              // La habitación del punto inicial del sistema de raíles
    public Room endingRoom;                // La habitación del punto final del sistema de raíles
    [Header("Control Points")]
    public RailControlPoint[] controlPoints; // Los puntos de control del sistema de raíles
    [Header("Callbacks")]
    public UnityEvent[] startCallbacks;   // Los eventos que se invocarán al iniciar el componente
    public UnityEvent[] endCallbacks;     // Los eventos que se invocarán después de que el sistema finalice

    // Local
    private RailControlPoint currentPoint;     // Punto de control actual.
    private RailControlPoint nextPoint;        // Siguiente punto de control.
    private Vector3 startingPoint;             // El punto de inicio.
    private Vector3 endingPoint;               // El punto de final.
    private bool started;
    private bool finished;                     // Si el sistema finalizó
    private int index;                         // El índice para cada punto de control
    private CameraMovement camMov;             // El componente de la cámara
    private float startingOrthoSize;           // El tamaño de cámara inicial
    #endregion

    #region Unity
    private void Start() {
        // Start and end are fitted into their rooms so the path begins and ends where the room
        // bounds would leave the camera anyway.
        startingPoint = startingRoom.FitPoint(controlPoints[0].transform.position);
        endingPoint = endingRoom.FitPoint(controlPoints[controlPoints.Length - 1].transform.position);
        InvokeCBArray(startCallbacks);
        camMov = FindObjectOfType<CameraMovement>();
    }

    /// <summary>
    /// Every entry must be non-null; a null slot throws before later callbacks run.
    /// </summary>
    private void InvokeCBArray(UnityEvent[] cbs) {
        for (int i = 0; i < cbs.Length; i++)
            cbs[i].Invoke();
    }
        
    private void Update() {
        if (!finished) {
            if (!started) CheckEventActivation();
            else {
                // The run ends when currentPoint is the last control point, which happens only
                // after SetNextPoint reaches it.
                if (!ReachedFinalPoint(currentPoint)) {
                    TranslateCamera();
                    CheckIfReachedNextPoint();
                }
                else {
                    InvokeCBArray(endCallbacks);
                    // Released before finished is set so CameraMovement resumes the same frame the
                    // end callbacks fire.
                    CameraMovement.lockUpdate = false;
                    finished = true;
                    if (finishTrigger != null)
                        finishTrigger.Switch(false);
                }
            }
        }
        
    }



    private void CheckEventActivation() {
        if (activator != null && activator.IsActive()) {
            SetFirstPoints();
            started = true;
            // Locks CameraMovement's own update while the rail drives the camera; OverwriteRoom
            // makes the ending room current so bounds match on release.
            CameraMovement.lockUpdate = true;
            camMov.OverwriteRoom(endingRoom);
        }
    }

    #endregion
    #region Methods
    private void TranslateCamera() {
        Vector3 direction = Vector3.zero;
        // On the last segment the target is the room-fitted endingPoint, not the raw point
        // transform.
        if (index == controlPoints.Length - 1) // En caso de que sea el último se lerpea de su componente a la habitación
            direction = endingPoint - Camera.main.transform.position;
        else // Caso contrario toma el siguiente punto de control normal
            direction = nextPoint.transform.position - Camera.main.transform.position;
        ChangeOrthoSize(); // El tamaño de la cámara cambia a medida que se acerca al destino 
        direction.z = 0;
        direction.Normalize();
        // Translate moves speed units per frame regardless of frame time, so a higher frame rate
        // moves the camera faster.
        Camera.main.transform.Translate(direction * nextPoint.speed);
    }

    /// <summary>
    /// The lerp factor is progress along the segment: with a = 10 and b = 4 remaining, t = 0.6.
    /// </summary>
    private void ChangeOrthoSize() {
        Vector3 a = nextPoint.transform.position - currentPoint.transform.position;
        Vector3 b = nextPoint.transform.position - Camera.main.transform.position;
        if (index == 1)
            a = nextPoint.transform.position - startingPoint;
        if (index == controlPoints.Length - 1)
            b = endingPoint - Camera.main.transform.position;
        // With only two points the whole rail is one segment from the fitted start to the fitted
        // end.
        if (controlPoints.Length == 2) {
            a = endingPoint - startingPoint;
            b = endingPoint - Camera.main.transform.position;
        }

        a.z = 0; b.z = 0;

        // A zero-length segment would divide by zero, so size is left unchanged there.
        if (a.magnitude != 0)
            Camera.main.orthographicSize = Mathf.Lerp(startingOrthoSize, nextPoint.orthoSize, 1 - (b.magnitude / a.magnitude));
    }

    private bool ReachedFinalPoint(RailControlPoint reachedPoint) {
        if (reachedPoint == controlPoints[controlPoints.Length - 1]) // Al llegar al final retorna verdadero
            return true;
        return false;
    }

    /// <summary>
    /// Needs at least two control points; index 1 is read unconditionally.
    /// </summary>
    private void SetFirstPoints() {
        currentPoint = controlPoints[0];
        nextPoint = controlPoints[1];
        index = 1; // index follows nextPoint, so the last segment is index == Length - 1

        // Invocamos eventos del punto inicial acá
        currentPoint.InvokeEvents();

        // Captured here so the first segment lerps from whatever size the camera had on
        // activation.
        startingOrthoSize = Camera.main.orthographicSize;
    }

    private void CheckIfReachedNextPoint() {
        Vector2 cameraPos = new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y);
        Vector2 nextPos = new Vector2(nextPoint.transform.position.x, nextPoint.transform.position.y);
        if (index == controlPoints.Length - 1) // Para el último punto de control se lerpea hasta la habitación en la que esté
            nextPos = endingRoom.FitPoint(new Vector3(nextPos.x, nextPos.y, 0));


        // Arrival uses the per-frame step as tolerance so a step that overshoots still counts.
        if (Vector2.Distance(cameraPos, nextPos) < nextPoint.speed) // Se verifica si llegó al siguiente punto por si hay sobresaltos en la movilización
            SetNextPoint();
    }

    private void SetNextPoint() {
        index++;
        Vector3 newPos = nextPoint.transform.position;
        // Snaps to the fitted end when past the last point so the camera lands inside endingRoom.
        if (index == controlPoints.Length)  // Al llegar al siguiente punto se recoloca en caso de tener un sobresalto en la posición en el nivel actual
            newPos = endingPoint;
        // Keeps the camera's own z so snapping to a point never changes its depth.
        newPos.z = Camera.main.transform.position.z;
        Camera.main.transform.position = newPos;
        currentPoint = nextPoint; // Y se actualizan los valores del punto actual y siguiente
        // Ya que llegamos a algún punto de control invocamos los eventos que haya en el punto de control actual    
        currentPoint.InvokeEvents();

        // Debido a que ya llegamos al siguiente punto de control, obtenemos el tamaño de cámara actual para que se lerpee al del próximo
        startingOrthoSize = Camera.main.orthographicSize;
        // nextPoint goes null past the last point; Update stops before TranslateCamera reads it
        // again.
        if (index < controlPoints.Length) 
            nextPoint = controlPoints[index];
        else
            nextPoint = null;
    }
    #endregion
    private void OnDrawGizmos() {
        // In edit mode Start has not run, so fitted ends are recomputed each draw to follow edits.
        if (!Application.isPlaying) {
            startingPoint = startingRoom.FitPoint(controlPoints[0].transform.position);
            endingPoint = endingRoom.FitPoint(controlPoints[controlPoints.Length - 1].transform.position);
        }
        // Gizmos
        if (controlPoints == null)
            controlPoints = new RailControlPoint[0];
        if (controlPoints.Length > 1 && startingRoom != null && endingRoom != null) {
            for (int i = 0; i < controlPoints.Length; i++) {
                if (i == 0) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawSphere(startingPoint, 0.5f);
                    
                }
                else if (i == controlPoints.Length - 1) {
                    Gizmos.color = Color.red;
                    Gizmos.DrawSphere(endingPoint, 0.5f);
                }
                else {
                    Gizmos.color = Color.gray;
                    Gizmos.DrawSphere(controlPoints[i].transform.position, 0.5f);
                }
            }

            // Líneas
            for (int i = 0; i < controlPoints.Length; i++) {
                if (i == 0) {
                    if (controlPoints.Length == 2) {
                        Debug.DrawLine(startingPoint, endingPoint);
                        break;
                    }
                    Debug.DrawLine(startingPoint, controlPoints[1].transform.position);
                }
                else if (i == controlPoints.Length - 1) {
                    Debug.DrawLine(controlPoints[controlPoints.Length - 2].transform.position, endingPoint);
                }
                else {
                    if (controlPoints[i + 1] != controlPoints[controlPoints.Length - 1])
                        Debug.DrawLine(controlPoints[i].transform.position, controlPoints[i + 1].transform.position);
                }
            }
        }
    }
}
