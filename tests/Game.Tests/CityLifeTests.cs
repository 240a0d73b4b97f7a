/*
 * Plays the city's free ride, or a challenge on a chosen platform, through the shared test host
 * and checks health, the police car, the mook, the turret's pooled bullets, pedestrians, vehicles,
 * props and objects shown per mode or platform. Each test launches a fresh run with Launch, steers
 * the rider by holding and releasing keys through Run, and polls game state with Until, which
 * plays about one sixtieth of a second at a time until a condition holds. Distance measures how
 * far apart two components are so chase tests can check that the chaser closed in.
 * GrabbedByTheMook builds the grabbed state that two checks in one test start from.
 */
using UnityEngine;
using Xunit;

/// <summary>Health, enemies and the city's life, played in the city (CityLife.cs has the layout).</summary>
public class CityLifeTests : GameTest
{
    /// <summary>
    /// The default pick is a free ride in the city. A platform given here is handed to Start, which
    /// sets it before the scene loads. The 3.5 s wait gets past the launch countdown so keys move
    /// the rider, and the rider found afterwards is returned.
    /// </summary>
    WRider Launch(string pick = "click mode_free\nclick level_city", string platform = null)
    {
        Start(platform: platform);
        Run(pick + "\nclick launch\nwait 3.5");
        return Object.FindObjectOfType<WRider>();
    }

    /// <summary>Plays frame by frame until the test holds (or the seconds are up).</summary>
    static void Until(System.Func<bool> done, float seconds = 10f)
    {
        // At most seconds × 60 steps are played, so the default 10 s is 600 steps. done is checked
        // before each step, so a condition that already holds costs no time. Running out of time
        // is silent, which is why callers assert the condition again afterwards.
        for (int i = 0; i < seconds * 60f && !done(); i++)
            Run("wait 0.0167");
    }

    static float Distance(Component a, Component b)
    {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }

    [Fact]
    public void GratesHurtOncePerInvulnerabilityWindowAndAComboHeals()
    {
        WRider r = Launch();
        // Holding DownArrow keeps the rider on the grates for the whole loop of 360 steps, about
        // six seconds.
        Run("hold DownArrow");
        float hp = 100f;
        bool wasInvulnerable = false;
        for (int i = 0; i < 360; i++)
        {
            Run("wait 0.0167");
            // Each drop must be exactly 10 and must come just after a step where the rider was not
            // invulnerable, so no two hits land in one window. Ending at 80 means exactly two hits
            // got through in those six seconds.
            if (r.state.health != hp)
            {
                Assert.False(wasInvulnerable);
                Assert.Equal(hp - 10f, r.state.health);
                hp = r.state.health;
            }
            // This is recorded after the check, so the next step compares against the previous
            // step's flag.
            wasInvulnerable = r.state.invulnerable;
        }
        Assert.Equal(80f, hp);
        Assert.Contains("lifeBar fill: 0.80", Host.Screen());

        // Out of the grates sideways, a jump and a trick: landing the combo heals.
        string landed = Run("release DownArrow\nhold LeftArrow\nwait 1.5\nkey Space\nwait 0.3\nkey X\nwait 1.5\nscreen");
        Assert.Contains("trick: ", landed);
        // Health above 80 shows the landed combo healed. A fill of 0.81 shows the heal was small,
        // under two points out of 100.
        Assert.True(r.state.health > 80f);
        Assert.Contains("lifeBar fill: 0.81", landed);
    }

    [Fact]
    public void PoliceCarChasesASpottedRiderUntilItsShellIsSprayed()
    {
        WRider r = Launch();
        WKeisatsuCar car = Find<WKeisatsuCar>("policeCar");
        Run("hold LeftArrow\nhold UpArrow");
        // Riding up and left brings the rider into the car's sight. The distance at that moment is
        // the baseline for the chase.
        Until(() => car.target != null);
        Assert.Equal(r.transform, car.target);
        float spotted = Distance(car, r);
        Run("release LeftArrow\nrelease UpArrow\nwait 2");
        // With the rider stopped for two seconds, the car must have closed by more than 20 units.
        Assert.True(Distance(car, r) < spotted - 20f);
        Assert.Contains("policeCar: position", Run("where policeCar"));

        // What the rider's spray does, done through the sprayable's own calls: the car stops.
        WSprayable shell = car.sprayable;
        // taggedBy is set first, as the rider's own spray would set it. Spray is then called as
        // many times as it takes to mark the shell done.
        shell.taggedBy = r;
        while (!shell.done)
            shell.Spray();
        Run("wait 1.5");
        // The position is taken after 1.5 s of settling. One more second with zero speed and an
        // unchanged position shows the car has stopped, not just slowed.
        Vector3 stopped = car.transform.position;
        Run("wait 1");
        Assert.Equal(0f, car.nav.velocity.magnitude, 2);
        Assert.Equal(stopped, car.transform.position);
    }

    /// <summary>A free ride left until the mook spots the rider, who then slows down and is grabbed.</summary>
    WMook GrabbedByTheMook(out WRider r)
    {
        // A lambda cannot capture an out parameter, so the rider is also kept in a local for
        // Until's condition.
        WRider rider = r = Launch();
        WMook mook = Find<WMook>("mook");
        Run("hold LeftArrow");
        Until(() => mook.target != null);
        // Half a second of steering right slows the rider after the mook has spotted it. The grab
        // then has up to 3 s to happen.
        Run("release LeftArrow\nhold RightArrow\nwait 0.5\nrelease RightArrow");
        Until(() => rider.state.grabbedBy.Count > 0, 3f);
        return mook;
    }

    [Fact]
    public void MookGrabsASlowRiderIsThrownOffByAJumpAndRests()
    {
        WMook mook = GrabbedByTheMook(out WRider r);
        Assert.Equal(r, mook.target);
        Assert.True(mook.grab);
        Assert.Equal(mook, r.state.grabbedBy[0]);
        Assert.Equal(mook.transform, r.anim.uveyes.overrideTarget);
        // Being grabbed costs exactly 10 health.
        Assert.Equal(90f, r.state.health);

        // A jump frees the rider. It also leaves the mook unable to see and with its energy
        // dropped to about 5.
        Run("key Space");
        Assert.False(mook.grab);
        Assert.Empty(r.state.grabbedBy);
        Assert.False(mook.sight.enabled);
        Assert.InRange(mook.energy, 5f, 5.2f);

        // Reset while grabbing lets the rider go.
        mook = GrabbedByTheMook(out r);
        // Reset, called while the mook is grabbing, must release the rider as well.
        mook.Reset();
        Assert.False(mook.grab);
        Assert.Empty(r.state.grabbedBy);
    }

    [Fact]
    public void MookChasesWhileItHasEnergyThenRecoversAndWalksBack()
    {
        WRider r = Launch();
        WMook mook = Find<WMook>("mook");
        Vector3 spawn = mook.transform.position;
        Run("hold LeftArrow");
        Until(() => mook.target != null);
        Run("wait 1.5");
        // After 1.5 s of chasing, the mook has spent some energy but not all of it, and has moved
        // more than 20 units from where it spawned.
        Assert.InRange(mook.energy, 5f, 9f);
        Assert.True(Vector3.Distance(mook.transform.position, spawn) > 20f);

        // Out of energy it stops seeing and rests, at four a second, back to full: then it drops
        // the rider and walks home.
        Until(() => !mook.sight.enabled, 4f);
        // Resting at four a second from about zero takes roughly 2.5 s. The checks at 2.4 s and
        // 2.6 s bracket that point: the target is still held before it and dropped after it.
        Assert.Equal(0f, mook.energy, 1);
        Run("wait 2.4");
        Assert.Equal(r, mook.target);
        Run("wait 0.2");
        Assert.Null(mook.target);
        Assert.True(mook.sight.enabled);
        // The mook walks back to within 0.1 of its spawn point. Until gives it the default 10 s.
        Until(() => Vector3.Distance(mook.transform.position, spawn) < 0.1f);
        Assert.True(Vector3.Distance(mook.transform.position, spawn) < 0.1f);
    }

    [Fact]
    public void TurretFiresPooledHomingBulletsThatHitAndAreReused()
    {
        WRider r = Launch();
        WTurretCam turret = Find<WTurretCam>("turret");
        // Four seconds riding left and down brings the rider near the turret. The rider then
        // stops, and Until waits for the first projectile.
        Run("hold LeftArrow\nhold DownArrow\nwait 4\nrelease DownArrow\nrelease LeftArrow");
        Until(() => Object.FindObjectOfType<WProjectile>() != null);
        // The homing shooter's first lock-on must root at the rider, and the bullet must be locked
        // on.
        Assert.Equal(turret.eye.GetComponent<WShooterHoming>().lockon[0].root, r.transform);
        WProjectile bullet = Object.FindObjectOfType<WProjectile>();
        Assert.True(bullet.attachments.homing.lockedOn);
        Assert.NotNull(Find<WEffect>("MuzzleFlash(Clone)"));

        // A hit deactivates the bullet, costs the rider 10 health, puts the bullet back under the
        // POOL.Bullet parent and spawns an impact effect. The turret's eye stays aimed within 10°
        // of the rider.
        Until(() => !bullet.gameObject.activeSelf, 2f);
        Assert.Equal(90f, r.state.health);
        Assert.Equal("POOL.Bullet", bullet.transform.parent.name);
        Assert.False(bullet.gameObject.activeSelf);
        Assert.NotNull(Find<WEffect>("Impact(Clone)"));
        Assert.True(Vector3.Angle(turret.eye.forward, r.transform.position - turret.eye.position) < 10f);

        // The next shot takes the same bullet back out of the pool.
        Until(() => bullet.gameObject.activeSelf, 2f);
        // The reactivated bullet is unparented from the pool. There is still only one projectile,
        // so the pool reused it rather than creating a new one.
        Assert.Null(bullet.transform.parent);
        Assert.Single(Object.FindObjectsOfType<WProjectile>());
    }

    [Fact]
    public void AWalkerThatDodgedWalksBackThenOnToTheWaypointItWasWalkingTo()
    {
        Launch();
        Transform walker = Find<Transform>("pedWalker");
        // The rider meets the walker at z 21 on its way up to its far end, z 50, and rides away.
        Run("wait 5.7\nhold LeftArrow");
        // The walker moves along x = -80, so any change in x means it has stepped aside to dodge.
        Until(() => walker.position.x != -80f, 4f);
        Run("release LeftArrow\nhold RightArrow\nwait 2\nrelease RightArrow");
        float lowest = walker.position.z;
        // The lowest z the walker reaches after the dodge must stay between 20 and 22, near where
        // it met the rider. It must then go on past z 47 toward its far end.
        Until(() => { lowest = Mathf.Min(lowest, walker.position.z); return walker.position.z > 47f; }, 12f);
        Assert.InRange(lowest, 20f, 22f);
        Assert.True(walker.position.z > 47f);
    }

    [Fact]
    public void ARiderIsTintedByItsBaseShadeOnceAndRidesWithoutAMesh()
    {
        // Nat's inspector values changed before a free ride: a grey tint, then no mesh.
        Start();
        // The shade is set on the rider prefab before launch so the spawned rider picks it up. The
        // test waits for a hit and for its invulnerability to end, then checks the material's red
        // channel is still 0.5.
        Riders.Prefab(0).anim.baseShade = new Color(0.5f, 0.5f, 0.5f, 1f);
        Run("click mode_free\nclick level_city\nclick launch\nwait 3.5\nhold DownArrow");
        WRider r = Object.FindObjectOfType<WRider>();
        Until(() => r.state.health < 100f, 6f);
        Until(() => !r.state.invulnerable, 3f);
        Assert.Equal(0.5f, r.anim.mesh.materials[0].GetColor("_RampAlbedo").r, 3);

        Start();
        // With the prefab's mesh removed, the rider must still ride forward past z 20 within a
        // second.
        Riders.Prefab(0).anim.mesh = null;
        Run("click mode_free\nclick level_city\nclick launch\nwait 3.5\nhold UpArrow\nwait 1");
        r = Object.FindObjectOfType<WRider>();
        Assert.True(r.transform.position.z > 20f);
    }

    [Fact]
    public void PedestriansVehiclesCrowdPropsAndSunBehaveAsSet()
    {
        WRider r = Launch();
        Transform presser = Find<Transform>("pedPresser"), walker = Find<Transform>("pedWalker"), bus = Find<Transform>("bus");
        Transform sun = Find<Transform>("sun"), button = Find<Transform>("button");
        Animator hands = presser.GetComponentInChildren<Animator>();
        Vector3 walkerAt = walker.position, busAt = bus.position;
        Quaternion sunAt = sun.rotation;
        Assert.Equal(6, Object.FindObjectsOfType<WPedestrian>().Length);
        // The presser's right hand reaches the button to within 0.01, and its eyes are aimed at
        // the button.
        Assert.True(Vector3.Distance(button.position, hands.GetIKPosition(AvatarIKGoal.RightHand)) < 0.01f);
        Assert.Equal(button, presser.GetComponentInChildren<UVEyes>().overrideTarget);

        // Riding left past the presser: it steps aside, then walks back.
        Run("hold LeftArrow");
        // The presser steps back below z 19 from 21. During those seconds the walker and the bus
        // keep moving on their own routes.
        Until(() => presser.position.z < 19f, 3f);
        Assert.True(presser.position.z < 19f);
        Assert.True(Vector3.Distance(walker.position, walkerAt) > 10f);
        Assert.True(Vector3.Distance(bus.position, busAt) > 30f);
        Run("release LeftArrow\nwait 8");
        // Eight seconds later the presser is back at z 21 and the sun has turned more than 5°. A
        // free ride on the default platform leaves the challenge banner and the mobile sign
        // inactive.
        Assert.Equal(21f, presser.position.z, 1);
        Assert.True(Quaternion.Angle(sun.rotation, sunAt) > 5f);
        Assert.Contains("inactive", Run("where challengeBanner"));
        Assert.Contains("inactive", Run("where mobileSign"));

        // The prop stops a rider riding into it.
        r = Launch();
        Run("hold RightArrow\nwait 2.5");
        Assert.InRange(r.transform.position.x, 35f, 39f);
    }

    [Fact]
    public void ModeAndPlatformObjectsShowOnlyInTheirs()
    {
        // A challenge on Android: the lookups for both the banner and the mobile sign must show
        // neither as inactive.
        Launch("click mode_challenge\nclick c_25", "Android");
        Assert.Contains("active", Run("where challengeBanner"));
        Assert.DoesNotContain("inactive", Run("where challengeBanner\nwhere mobileSign"));
    }
}
