/*
 * Checks Android touch play in a free ride: on-screen buttons, the Android stick axis, then finger
 * gestures given as a count, a screen position and a duration. Rider heading and camera yaw are
 * read around each script, and turns are measured as signed angle changes.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Touch on Android: the on-screen buttons, and fingers on the screen (1920x1080, so the stick
/// radius is 108 pixels; the first finger goes down at the centre, 960 540).
/// </summary>
public class TouchTests : GameTest
{
    static Transform Rider => Object.FindObjectOfType<WRider>().transform;

    static float CameraYaw => Object.FindObjectOfType<WCam>().orbit.degrees.y;

    void Ride(string platform = "Android")
    {
        Start(platform: platform);
        Run("click mode_free\nclick level_city\nclick launch\nwait 4");
    }

    /// <summary>
    /// DeltaAngle gives the signed shortest turn in [-180, 180], so 350 to 10 counts as 20, not
    /// -340; the asserts read negative as a left turn.
    /// </summary>
    static float Turned(string commands)
    {
        float heading = Rider.eulerAngles.y;
        Run(commands);
        return Mathf.DeltaAngle(heading, Rider.eulerAngles.y);
    }

    [Fact]
    public void OnScreenButtonsAndTheAndroidStickWorkOnAndroidOnly()
    {
        const string androidStickLeft = "axis Android Horizontal -1\nwait 1\naxis Android Horizontal 0";
        // With a null platform the touch overlay is inactive and the Android stick turns the rider
        // by less than a degree.
        Ride(null);
        Assert.False(Find<Transform>("touch").gameObject.activeInHierarchy);
        Assert.Equal(0f, Turned(androidStickLeft), 1);

        Ride();
        float z = Rider.position.z;
        Run("touch t_up 1");
        Assert.True(Rider.position.z > z + 10f);
        Assert.True(Turned("touch t_left 0.5") < -10f);
        Assert.True(Turned(androidStickLeft) < -10f);
        Run("touch t_jump\nwait 0.1");
        Assert.True(Rider.position.y > 1f);
        Assert.Matches("trick: .+", Run("touch t_dash\nwait 0.1\nscreen"));
        Assert.Contains("menus: pause", Run("wait 1\ntouch t_pause\nscreen"));
    }

    [Fact]
    public void FingersSteerCentreTheCameraJumpTrickAndTurn()
    {
        Ride();
        // The finger ends 100 pixels from where it went down (60 in x, 80 in y), inside the
        // 108-pixel stick, and the heading must land in 270..350 while camera yaw stays 0.
        Run("fingers 1 960 540\nfingers 1 900 620 1.5");
        float heading = Rider.eulerAngles.y;
        Assert.InRange(heading, 270f, 350f);
        Assert.Equal(0f, CameraYaw);
        Run("fingers 4 960 540\nfingers 0 0 0\nwait 2");
        Assert.Equal(0f, Mathf.DeltaAngle(heading, CameraYaw), 0);

        Run("fingers 2 960 540\nfingers 0 0 0\nwait 0.1");
        Assert.True(Rider.position.y > 1f);
        Assert.Matches("trick: .+", Run("fingers 1 960 540\nfingers 2 960 540\nfingers 0 0 0\nscreen"));
        Run("wait 2\nfingers 3 960 540 1.5\nfingers 0 0 0");
        Assert.Contains("trick: 180 to Fakie", Run("screen"));
    }

    [Fact]
    public void OneFingerDashesPastTheStickRadiusAndHoldsTagNearItsStart()
    {
        Ride();
        WRider rider = Object.FindObjectOfType<WRider>();
        // 97 pixels from the start is 0.9 radii, inside the stick, so no dash; 119 pixels is past
        // it, and a dash starts.
        Run("fingers 1 960 540\nfingers 1 960 637 2");
        Assert.Equal(0f, rider.state.dash);
        Run("fingers 1 960 659 1");
        Assert.True(rider.state.dash > 0f);

        // Tag held with dash centres the camera: not at 0.6 radii from the start, at 0.4 it does.
        Run("fingers 0 0 0\nhold X\nfingers 1 960 540\nfingers 1 900 560 1");
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(Rider.eulerAngles.y, 0f)) > 10f);
        Assert.Equal(0f, CameraYaw);
        // At (900, 560) the finger is about 63 pixels, 0.59 radii, from the start and the camera
        // stays put; at (920, 550), about 41 pixels or 0.38 radii, the camera yaw must match the
        // rider's heading.
        Run("fingers 1 920 550 0.5");
        Assert.Equal(0f, Mathf.DeltaAngle(Rider.eulerAngles.y, CameraYaw), 0);
    }
}
