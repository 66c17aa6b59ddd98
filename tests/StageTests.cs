using System;
using UnityEngine;
using Xunit;

//The stage simulator as `stage` on the command line starts it, through its first frame
public class StageTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own stage, destroyed in Dispose.
	/// </summary>
	private readonly TaskRunner runner = Program.BuildStage();

	public StageTests()
	{
		TestScene.Frames(1);
	}

	public void Dispose()
	{
		TestScene.Destroy(runner);
	}

	[Fact]
	public void AClickedObjectSpeaksAndPressingTheStageBringsTheObjectsToThePointer()
	{
		//placed at random on the stage, not all at its center (an object moves at most 9 a frame)
		Assert.Contains(runner.taskObjects, o => Math.Abs(o.PositionX) > 10 || Math.Abs(o.PositionY) > 10);
		TaskObject speaker = runner.taskObjects[1];
		speaker.SendMessage("OnClick");
		TestScene.Frames(2);
		UISpeechBubble bubble = Assert.Single(UnityEngine.Object.FindObjectsOfType<UISpeechBubble>());
		Assert.Same(speaker, bubble.taskObject);
		Assert.NotEmpty(speaker.Text);
		Assert.Equal(speaker.Text, bubble.label.text);

		// The pointer at (960, 600) on the screen.
		PlayerLoop.MoveMouse(new Vector3(960.0f, 600.0f, 0.0f));
		runner.taskScene.SendMessage("OnPress", true);
		TestScene.Frames(1);
		runner.taskScene.SendMessage("OnPress", false);
		//the pointer from the screen's center in the UI's units, give or take a move
		Vector2 pointer = ScreenResolution.LastScreenPosition;
		Assert.All(runner.taskObjects, o => Assert.InRange(o.PositionX, pointer.x - 11, pointer.x + 11));
		Assert.All(runner.taskObjects, o => Assert.InRange(o.PositionY, pointer.y - 11, pointer.y + 11));
	}

	//half a tilt moves the objects half as far as a full tilt (objects heading straight up move sideways by the tilt only)
	[Fact]
	public void ATiltMovesTheObjects()
	{
		foreach (TaskObject shape in runner.taskObjects)
		{
			// All at the center heading up, so any sideways move comes from the tilt.
			shape.PositionX = shape.PositionY = 0;
			shape.Angle = 90;
		}
		PlayerLoop.Tilt(new Vector3(0.5f, 0.0f, -1.0f));
		try
		{
			TestScene.Frames(1);
		}
		finally
		{
			// The tilt is reset even if the frame throws, so later tests start level.
			PlayerLoop.Tilt(Vector3.zero);
		}
		Assert.All(runner.taskObjects, o => Assert.Equal(10, o.PositionX));
	}

	[Fact]
	public void AnObjectPastAnEdgeIsPutOnItAndFlips()
	{
		TaskObject shape = runner.taskObjects[0];
		bool flipped = shape.Flip;
		// 100 past the right edge.
		shape.PositionX = runner.taskScene.Right + 100;
		TestScene.Frames(1);
		Assert.NotEqual(flipped, shape.Flip);
		// The flip shows as a negative x scale.
		Assert.Equal(shape.Flip, shape.transform.localScale.x < 0);
		Assert.InRange(shape.PositionX, runner.taskScene.Right - 10, runner.taskScene.Right + 10);
	}
}
