/*
 * A demo loop that drives one TaskScene and every TaskObject found at start, using random values
 * from TaskTester. Start resets them all and launches RunTask, which randomizes each object once
 * and then loops once per frame. Each frame BeginFrame refreshes input and bounds, the loop reacts
 * to touches, edges, presses and tilt, and EndFrame clears the event flags so each one lasts a
 * single frame.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Random test values; int Random.Range excludes its upper bound, so Scale yields 50 to 149 and
/// Angle 0 to 359.
/// </summary>
public static class TaskTester
{
    public static TaskRunner Runner
    {
        get
        {
            return TaskRunner.Instance;
        }
    }

    public static bool TrueOrFalse
    {
        get
        {
            // Range(0, 2) returns 0 or 1, giving an even chance of true.
            var result = UnityEngine.Random.Range(0, 2);
            return result == 1 ? true : false;
        }
    }

    public static int BgImage
    {
        get
        {
            return Random.Range(0, Runner.bgImages.Length);
        }
    }

    public static int Image
    {
        get
        {
            return Random.Range(0, Runner.images.Length);
        }
    }

    public static int Scale
    {
        get
        {
            return Random.Range(50, 150);
        }
    }

    public static int Color
    {
        get
        {
            return Random.Range(0, Runner.colors.Length);
        }
    }

    public static int PositionX
    {
        get
        {
            return Random.Range(Runner.taskScene.Left, Runner.taskScene.Right);
        }
    }

    public static int PositionY
    {
        get
        {
            return Random.Range(Runner.taskScene.Bottom, Runner.taskScene.Top);
        }
    }

    public static int Angle
    {
        get
        {
            return Random.Range(0, 360);
        }
    }

    public static int Speed
    {
        get
        {
            return Random.Range(1, 10);
        }
    }

    public static int Sound
    {
        get
        {
            return Random.Range(0, Runner.sounds.Length);
        }
    }
}

public class TaskRunner : MonoBehaviour
{
    public UISpeechBubble speechBubblePrefab;

    public TaskScene taskScene;
    public List<TaskObject> taskObjects;

    public Texture[] bgImages;
    public Texture[] images;
    public Color[] colors;
    public AudioClip[] sounds;

    private static TaskRunner _instance = null;

    /// <summary>
    /// Found on first use with FindObjectOfType and cached; if none exists, the error is logged and
    /// null is returned, so the next call searches again.
    /// </summary>
    public static TaskRunner Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(TaskRunner)) as TaskRunner;

                if (_instance == null)
                {
                    Debug.LogError("Problem during the creation of " + typeof(TaskRunner).ToString());
                }
            }

            return _instance;
        }
    }

    protected void Start()
    {
        // Only TaskObjects present when Start runs take part.
        taskObjects = new List<TaskObject>(FindObjectsOfType<TaskObject>());

        taskScene.ResetShape();
        taskScene.ResetEvent();

        for (var i = 0; i < taskObjects.Count; i++)
        {
            taskObjects[i].ResetShape();
            taskObjects[i].ResetEvent();
        }

        StartCoroutine(RunTask());
    }

    protected IEnumerator RunTask()
    {
        taskScene.Visible = true;
        taskScene.Image = TaskTester.BgImage;
        taskScene.Color = TaskTester.Color;
        // The scene's bounds are computed here so the random positions below can be drawn from
        // them.
        taskScene.UpdateEvent();

        var taskObjectIndex = 0;
        while (taskObjectIndex < taskObjects.Count)
        {
            var taskObject = taskObjects[taskObjectIndex];

            taskObject.Visible = true;
            taskObject.Image = TaskTester.Image;
            taskObject.Color = TaskTester.Color;
            taskObject.Scale = TaskTester.Scale;
            taskObject.Angle = TaskTester.Angle;
            taskObject.PositionX = TaskTester.PositionX;
            taskObject.PositionY = TaskTester.PositionY;

            taskObjectIndex++;
        }

        while (true)
        {
            BeginFrame();

            // A release of any mouse button assigns a random sound index to the scene.
            if (taskScene.AnyTouched)
            {
                taskScene.Sound = TaskTester.Sound;
            }

            if (taskScene.Touched)
            {
                taskScene.Image = TaskTester.BgImage;
                taskScene.Color = TaskTester.Color;
            }

            taskObjectIndex = 0;
            while (taskObjectIndex < taskObjects.Count)
            {
                var taskObject = taskObjects[taskObjectIndex];

                if (taskObject.Touched)
                {
                    taskObject.Text = "안녕? 반가워. 내이름은 꼬마봇 이야!!";

                    taskObject.Image = TaskTester.Image;
                    taskObject.Color = TaskTester.Color;
                    taskObject.Scale = TaskTester.Scale;
                }

                if (taskObject.Edged)
                {
                    taskObject.Flip = !taskObject.Flip;
                    taskObject.Angle = TaskTester.Angle;
                }

                // While the scene reports Pressed, every object jumps to the pointer position.
                if (taskScene.Pressed)
                {
                    taskObject.PositionX = taskScene.MouseX;
                    taskObject.PositionY = taskScene.MouseY;
                }

                // A tilt of up to 90 maps to a shift of up to 20 units with integer math: TiltX 45
                // gives 45 * 20 / 90 = 10.
                taskObject.PositionX -= taskScene.TiltX * 20 / 90;
                taskObject.PositionY -= taskScene.TiltY * 20 / 90;

                // Objects drift along their angle each frame, and any that leave the scene are
                // clamped at the next BeginFrame.
                taskObject.Move = TaskTester.Speed;

                taskObjectIndex++;
            }

            EndFrame();

            // Yielding null resumes the loop on the next frame.
            yield return null;
        }
    }

    protected void BeginFrame()
    {
        // The scene updates first so its bounds are fresh before each object clamps against them.
        taskScene.UpdateEvent();

        for (var i = 0; i < taskObjects.Count; i++)
        {
            var taskObject = taskObjects[i];
            taskObject.UpdateEvent();
        }
    }

    protected void EndFrame()
    {
        // Clearing the flags after the frame's reactions makes touches and edges count for one
        // frame only.
        taskScene.ResetEvent();

        for (var i = 0; i < taskObjects.Count; i++)
        {
            taskObjects[i].ResetEvent();
        }
    }

    public static UISpeechBubble GetBubbleInstance(TaskObject taskObject, string text)
    {
        var instance = Instantiate(Instance.speechBubblePrefab.CachedGameObject) as GameObject;
        var instance_bubble = instance.GetComponent<UISpeechBubble>();

        // The bubble goes under the object's parent, not the object, so the object's texture-sized
        // scale and flip do not stretch it; its own scale is reset to one.
        instance_bubble.CachedTransform.parent = taskObject.CachedTransform.parent;
        instance_bubble.CachedTransform.localScale = Vector3.one;
        instance_bubble.taskObject = taskObject;

        return instance_bubble;
    }
}
