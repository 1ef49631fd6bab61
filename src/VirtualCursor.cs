using UnityEngine;
using UnityEngine.InputSystem;

public class VirtualCursor : MonoBehaviour
{
    public InputActionReference MoveCursor;
    public RectTransform CanvasTransform;
    public RectTransform CursorTransform;
    public float CursorSpeed = 1000f;

    private Vector2 lastCursorPos;
    private Vector2 lastMousePos;

    private void OnEnable()
    {
        MoveCursor.action.Enable();
    }

    private void OnDisable()
    {
        MoveCursor.action.Disable();
    }

    /// <summary>
    /// Stick input moves the real OS cursor, and the on-canvas image follows the mouse position
    /// every frame.
    /// </summary>
    private void Update()
    {
        // The real cursor it moves needs a mouse; with none connected there is nothing to move.
        if (Mouse.current == null) return;
        Vector2 action = MoveCursor.action.ReadValue<Vector2>();
        Vector2 mousePos = Mouse.current.position.value;
        // Keep the sub-pixel position while the real cursor has not moved since last frame.
        Vector2 position = mousePos == lastMousePos ? lastCursorPos : mousePos;
        if (action != Vector2.zero)
        {
            // Unscaled delta time keeps the cursor moving while the game is paused.
            action *= CursorSpeed * Time.unscaledDeltaTime;
            position += action;
            position.x = Mathf.Clamp(position.x, 0.0f, Screen.width);
            position.y = Mathf.Clamp(position.y, 0.0f, Screen.height);
            // A warp is skipped when the move is within one pixel of the real cursor's position.
            if (Mathf.Abs(mousePos.x - position.x) > 1.0f || Mathf.Abs(mousePos.y - position.y) > 1.0f)
            {
                Mouse.current.WarpCursorPosition(position);
            }
        }
        Vector2 localPoint;
        // Passing a null camera assumes a Screen Space Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvasTransform, position, null, out localPoint);
        CursorTransform.anchoredPosition = localPoint;
        lastCursorPos = position;
        lastMousePos = mousePos;
    }
}
