/*
 * Drives the game through Scenes.Build and Scenes.Step and checks what each scene leaves behind:
 * the menu's image sequence, running, charged jumps by mood, mood changes with their art, music
 * and animation, health limits, pickups, the princess ending and hidden meshes. Each test starts
 * from Engine.LoadLevel; Level also holds the mood timer off and fixes a mood after the first
 * frame, so that frames can be counted exactly. Engine, Time, Input and the Scenes fields are
 * static and shared by all tests, which is why parallel runs are turned off, and Time.time keeps
 * running from one test into the next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mood = CharacterBehaviour.PlayerEmotion;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// The vertical speed that one physics step of gravity takes away: 9.81 × 0.02 = 0.1962.
    /// </summary>
    const float Fall = 9.81f * Time.deltaTime;

    static GameTests() => Engine.sceneBuilder = Scenes.Build;

    static CharacterBehaviour Hero => Scenes.hero;
    static Rigidbody2D Body => Scenes.hero.GetComponent<Rigidbody2D>();
    static AudioSource Music => Scenes.music.GetComponent<AudioSource>();
    static float Meter => Scenes.hero.healthMeter.transform.localPosition.x;

    static void Play(string line) => Scenes.Step(line);

    /// <summary>
    /// With no physics steps, the frame runs Update alone, so a key press is read without
    /// FixedUpdate and without the body moving, landing or touching triggers in that frame.
    /// </summary>
    static void PlayWithoutPhysics(string line)
    {
        Engine.physicsSteps = 0;
        Play(line);
        Engine.physicsSteps = 1;
    }

    static void PlayUntil(Func<bool> done)
    {
        // Plays at most 2000 empty frames, 40 s of game time, before failing.
        for (int i = 0; i < 2000 && !done(); i++)
            Play("-");
        Assert.True(done());
    }

    // Scene 1 after its first frame, in the given mood, with the mood timer held off.
    static void Level(Mood mood)
    {
        Engine.LoadLevel(1);
        Scenes.gameManager.minTime = Scenes.gameManager.maxTime = 1000;
        Play("-");
        // Setting the mood after this frame overwrites whatever Awake and Start chose during it.
        Hero.playerEmotion = mood;
    }

    /// <summary>
    /// Checks that only the given mood has its sky and trees active (2 tagged objects) and its
    /// lower-case animator bool set, and that its music clip is playing.
    /// </summary>
    static void Shows(Mood mood)
    {
        foreach (Mood m in Enum.GetValues<Mood>())
        {
            Assert.Equal(m == mood ? 2 : 0, GameObject.FindGameObjectsWithTag(m.ToString()).Length);
            Assert.Equal(m == mood, Hero.GetComponent<Animator>().GetBool(m.ToString().ToLower()));
        }
        Assert.Equal(mood.ToString().ToLower(), Music.clip.name);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void MenuShowsEachIntroImageThenLoadsTheLevel()
    {
        Engine.LoadLevel(0);
        foreach (string image in new[] { "intro1", "intro2", "intro3" })
        {
            // Each Space is followed by an empty frame, so the next Space is a fresh key-down. The
            // three presses show the three intro images in order, and a fourth press loads scene
            // 1.
            Play("Space");
            Play("-");
            Assert.Equal(image, Scenes.menu.background.GetComponent<Image>().sprite.name);
        }
        Assert.Equal(0, Engine.scene);
        Play("Space");
        Assert.Equal(1, Engine.scene);

        Engine.LoadLevel(0);
        // With no images left, the first Space goes straight to the level.
        Scenes.menu.images.Clear();
        Play("-");
        Play("Space");
        Assert.Equal(1, Engine.scene);
    }

    [Fact]
    public void HeroRunsRightOnItsOwn()
    {
        Level(Mood.Angry);
        float x = Hero.transform.position.x;
        Play("- 50");
        // 50 frames at speed 5, each lasting 0.02 s, move the hero 5 units to the right.
        Assert.Equal(x + 50 * 5 * Time.deltaTime, Hero.transform.position.x, 3);
        Assert.True(Hero.grounded);
    }

    [Fact]
    public void ChargeFillsTheMeterInTiersAndJumpsByMoodHeightAndPower()
    {
        // Charging for 10, 25 or 40 frames reaches tiers 1 to 3. For Sad, 6 × (0.6 + 0.2) = 4.8,
        // and minus Fall that gives 4.6038 one frame after release. Happy also gains its feather
        // of 0.1.
        foreach (var (mood, frames, meter, power, height) in new[] { (Mood.Angry, 10, "meter1", 0.3f, 12f), (Mood.Sad, 25, "meter2", 0.6f, 6f), (Mood.Happy, 40, "meter3", 1f, 8f) })
        {
            Level(mood);
            Play("Space " + frames);
            Assert.Equal(meter, Hero.jumpIndicator.GetComponent<Image>().sprite.name);
            Play("-");
            Assert.Equal("meter0", Hero.jumpIndicator.GetComponent<Image>().sprite.name);
            // The release frame only resets the indicator; the jump shows up in the following
            // frame.
            Assert.Equal(0, Body.velocity.y);
            Play("-");
            float feather = mood == Mood.Happy ? 0.1f : 0;
            Assert.Equal(height * (power + 0.2f) + feather - Fall, Body.velocity.y, 3);
        }
    }

    [Fact]
    public void ChargeReleasedInTheAirJumpsOnLanding()
    {
        Level(Mood.Sad);
        // The first charge jumps. The Space pressed and released while airborne is kept and fires
        // on landing; the expected 6 × 0.5 matches tier-1 power 0.3 plus the 0.2 minimum.
        Play("Space 10");
        Play("-");
        Play("Space");
        Play("-");
        Assert.False(Hero.grounded);
        PlayUntil(() => Hero.grounded);
        float vy = Body.velocity.y;
        Play("-");
        Assert.Equal(vy + 6 * 0.5f - Fall, Body.velocity.y, 3);
    }

    [Fact]
    public void MoodChangesShowTheirArtMusicAndAnimationAndNeverRepeat()
    {
        Engine.LoadLevel(1);
        // A timer of one frame changes the mood almost every frame, so each pass checks a fresh
        // mood and that it differs from the last one.
        Scenes.gameManager.minTime = Scenes.gameManager.maxTime = Time.deltaTime;
        Play("-");
        Shows(Mood.Angry);
        Play("-");
        for (int i = 0; i < 30; i++)
        {
            Mood last = Hero.playerEmotion;
            Play("-");
            Assert.NotEqual(last, Hero.playerEmotion);
            Shows(Hero.playerEmotion);
        }
    }

    [Fact]
    public void MoodTimerRunningOutInTheAirWaitsForLanding()
    {
        Engine.LoadLevel(1);
        // A one-second timer (50 frames) runs out during the long jump. Stopping the music lets
        // isPlaying show when the held-back mood change finally happens after landing.
        Scenes.gameManager.minTime = Scenes.gameManager.maxTime = 1;
        Play("Space 45");
        Play("- 20");
        Music.Stop();
        Play("- 40");
        Assert.False(Hero.grounded);
        Assert.Equal(Mood.Angry, Hero.playerEmotion);
        Assert.False(Music.isPlaying);
        PlayUntil(() => Hero.grounded);
        Play("-");
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void HappyFloatsUntilSpaceInTheAirCancelsItUntilLanding()
    {
        Level(Mood.Happy);
        Play("Space 40");
        // While Happy and airborne, each frame adds 0.1 on top of what gravity takes away.
        Play("- 5");
        float vy = Body.velocity.y;
        Play("-");
        Assert.Equal(vy + 0.1f - Fall, Body.velocity.y, 3);
        // The cancelling Space runs without physics, so the hero is still airborne when it is
        // read. Afterwards only gravity acts, and landing clears the cancel flag.
        PlayWithoutPhysics("Space");
        Play("-");
        vy = Body.velocity.y;
        Play("-");
        Assert.Equal(vy - Fall, Body.velocity.y, 3);
        PlayUntil(() => Hero.grounded);
        Play("-");
        Assert.False(Hero.cancelFeatherEffect);
    }

    [Fact]
    public void SadJumpsOnceMoreInTheAirUntilLanding()
    {
        Level(Mood.Sad);
        Play("Space 10");
        // Six frames after a 10-frame charge, the hero is in the air.
        Play("- 6");
        Assert.False(Hero.grounded);
        PlayWithoutPhysics("Space");
        Play("-");
        // The second jump sets vertical speed to 6 × 0.5 = 3 rather than adding to it, so one step
        // later it is 2.8038.
        Assert.Equal(6 * 0.5f - Fall, Body.velocity.y, 3);
        float vy = Body.velocity.y;
        Play("Space");
        Play("-");
        // A third press does nothing: the two frames only lose 2 × Fall.
        Assert.Equal(vy - 2 * Fall, Body.velocity.y, 3);
        PlayUntil(() => Hero.grounded);
        Play("-");
        Assert.True(Hero.allowSecondJump);
    }

    [Fact]
    public void KeysSevenAndSixMoveHealthAndMeterWithinZeroToSix()
    {
        Level(Mood.Angry);
        // The meter moves 700/6 per health point and sits at (health - 4) × step, so health 5
        // gives 1 step, 6 gives 2 and 0 gives -4. Pressing Alpha7 twice takes health from 5 to the
        // cap of 6, and seven Alpha6 presses take it from 6 down to the floor of 0.
        float step = 700f / 6;
        Assert.Equal(5, Hero.health);
        Assert.Equal(step, Meter, 3);
        Play("Alpha7");
        Play("-");
        Play("Alpha7");
        Assert.Equal(6, Hero.health);
        Assert.Equal(2 * step, Meter, 3);
        for (int i = 0; i < 7; i++)
        {
            Play("-");
            Play("Alpha6");
        }
        Assert.Equal(0, Hero.health);
        Assert.Equal(-4 * step, Meter, 3);
    }

    [Fact]
    public void DamageTileCostsOneHealth()
    {
        Level(Mood.Angry);
        // The tile at x 30 spans 29.5 to 30.5, so past 31 the hero has crossed it.
        PlayUntil(() => Hero.transform.position.x > 31);
        Assert.Equal(4, Hero.health);
    }

    [Fact]
    public void FlowerHealsOneAndIsGone()
    {
        Level(Mood.Angry);
        PlayUntil(() => Hero.transform.position.x > 41);
        // 5 - 1 at the tile + 1 at the flower gives 5.
        Assert.Equal(5, Hero.health);
        Assert.Null(GameObject.FindGameObjectWithTag("Flower"));
    }

    [Fact]
    public void TileAndFlowerChangeNothingAtTheLimits()
    {
        Level(Mood.Angry);
        // At health 0 the tile takes nothing and the meter stays put; at health 6 the flower adds
        // nothing, yet it is still removed.
        for (int i = 0; i < 5; i++)
        {
            Play("-");
            Play("Alpha6");
        }
        float meter = Meter;
        PlayUntil(() => Hero.transform.position.x > 31);
        Assert.Equal(0, Hero.health);
        Assert.Equal(meter, Meter);
        for (int i = 0; i < 6; i++)
        {
            Play("-");
            Play("Alpha7");
        }
        meter = Meter;
        PlayUntil(() => Hero.transform.position.x > 41);
        Assert.Equal(6, Hero.health);
        Assert.Equal(meter, Meter);
        Assert.Null(GameObject.FindGameObjectWithTag("Flower"));
    }

    [Fact]
    public void PrincessStopsTheHeroThenShowsTheOutroAndSpaceReturnsToTheMenu()
    {
        Level(Mood.Angry);
        // Reaching the princess sets speed to 0 and plays her sound. Space in the first frames
        // after that does nothing. 55 frames later the outro is shown, the canvas and music are
        // off and the hero has not moved, and Space then loads scene 0.
        PlayUntil(() => Hero.movementSpeed == 0);
        float x = Hero.transform.position.x;
        Assert.True(Scenes.princess.GetComponent<AudioSource>().isPlaying);
        Play("- 10");
        Play("Space");
        Play("-");
        Assert.Equal(1, Engine.scene);
        Assert.False(Scenes.outro.activeSelf);
        Play("- 55");
        Assert.Equal(x, Hero.transform.position.x);
        Assert.False(Music.isPlaying);
        Assert.True(Scenes.outro.activeSelf);
        Assert.False(Scenes.canvas.activeSelf);
        PlayWithoutPhysics("Space");
        Assert.Equal(0, Engine.scene);
    }

    [Fact]
    public void TaggedMeshesTurnTransparentAndStay()
    {
        Engine.LoadLevel(1);
        Vector2 at = Scenes.mesh.transform.position;
        Play("-");
        // Hidden meshes go fully transparent in the first frame while staying active and in place.
        Assert.Equal(0, Scenes.mesh.GetComponent<SpriteRenderer>().color.a);
        Assert.True(Scenes.mesh.activeSelf);
        Assert.Equal(at, Scenes.mesh.transform.position);
    }

    [Fact]
    public void UnknownMusicCodeKeepsTheClipAndPlaysItAgain()
    {
        Level(Mood.Angry);
        Music.Stop();
        // Code 3 matches no mood clip, so the angry clip stays and playback restarts.
        Scenes.music.ChangeSound(3);
        Assert.Equal("angry", Music.clip.name);
        Assert.True(Music.isPlaying);
    }
}
