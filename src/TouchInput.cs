using UnityEngine;
using Core;
using Vector2 = UnityEngine.Vector2;

/// <summary>
/// One finger marks neighbouring tiles like the mouse drag does. Two fingers zoom and pan. Input is
/// handled only while the game is running and not finished.
/// </summary>
public class TouchInput : MonoBehaviour
{
    private float orthoZoomSpeed = 0.3f;        // The rate of change of the orthographic size in orthographic mode.
    private float orthoSwipeSpeed = 0.05f;      // The rate at which the camera pans on a two-finger swipe.

    private Game game;
    private Vector2 start;
    private Vector2 movement;

    private void Start()
    {
        game = Game.GetInstance();
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    private void Update()
    {
        if (game.Running && !game.Finished)
        {
            if (Input.touchCount > 0)
            {
                if (Input.touchCount == 1)
                {
                    // Stationary and ended phases are ignored. Only Began and Moved affect the
                    // swipe.
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        start = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        start.x = (int)(start.x + 0.5f);
                        start.y = (int)(start.y + 0.5f);
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        pos.x = (int)(pos.x + 0.5f);
                        pos.y = (int)(pos.y + 0.5f);
                        // Same stepping as the mouse drag: one step per axis per frame, and the
                        // start is reset from the finger each time.
                        if (System.Math.Abs(start.x - pos.x) >= 1.0f)
                        {
                            int dis = (int)(pos.x - start.x);
                            Direction dir = dis >= 0 ? Direction.Right : Direction.Left;
                            game.FlagNeighbour(dir, TileFlag.Current);
                            start = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                            start.x = (int)(start.x + 0.5f);
                            start.y = (int)(start.y + 0.5f);
                        }
                        if (System.Math.Abs(start.y - pos.y) >= 1.0f)
                        {
                            int dis = (int)(pos.y - start.y);
                            Direction dir = dis >= 0 ? Direction.Up : Direction.Down;
                            game.FlagNeighbour(dir, TileFlag.Current);
                            start = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                            start.x = (int)(start.x + 0.5f);
                            start.y = (int)(start.y + 0.5f);
                        }
                    }
                }
                if (Input.touchCount == 2)
                {
                    // Store both touches.
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    // camera is the Camera on this GameObject. Pinching the fingers together gives
                    // a positive difference and a larger size, so the view zooms out.
                    if (camera.isOrthoGraphic)
                    {
                        // ... change the orthographic size based on the change in distance between the touches.
                        camera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                        // Keep the orthographic size between 3 and 20.
                        float zoom = Mathf.Max(camera.orthographicSize, 3.0f);
                        zoom = System.Math.Min(zoom, 20.0f);
                        camera.orthographicSize = zoom;
                    }

                    // This is the negated average finger movement in pixels. If both fingers move
                    // 40 px right, x becomes -40 × 0.05 = -2 units. The step does not depend on
                    // the zoom level.
                    float x = (touchZeroPrevPos.x - touchZero.position.x + (touchOnePrevPos.x - touchOne.position.x)) / 2.0f;
                    float y = (touchZeroPrevPos.y - touchZero.position.y + (touchOnePrevPos.y - touchOne.position.y)) / 2.0f;
                    x *= orthoSwipeSpeed;
                    y *= orthoSwipeSpeed;
                    camera.transform.Translate(x, y, 0);
                }
            }
        }
    }
}
