/*
 * Plays Level001 from start to end with no one at the keys. It registers builders for Level001 and
 * a one-line Level002, loads the first, and looks up the player, camera and spider once, reusing
 * those objects throughout. It then changes axes and keys, runs frames, sends contacts by hand and
 * prints a line of state after each phase. Each phase builds on the scene, time and coroutines
 * left by the one before. Two loops step one frame at a time until a condition holds, so they wait
 * exactly as long as the game needs.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays the host's part: loads Level001 and plays it with scripted keys, axes and contacts,
/// printing what the scripts computed at each step.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Reset first, so that registered levels, keys, sounds and the static time scale from an
        // earlier run cannot carry over.
        Host.Reset();
        Host.Level("Level001", Scenes.Level001);
        Host.Level("Level002", () => Console.WriteLine("loaded: Level002 (its builder ran)"));
        // The builder runs at once here, so the lookups below find Level001's objects straight
        // away.
        Application.LoadLevel("Level001");

        GameObject player = GameObject.FindWithTag("Player");
        PlayerController controller = player.GetComponent<PlayerController>();
        PlayerAnimation model = player.GetComponent<PlayerAnimation>();
        FlareTrajectoryRenderer aim = controller.trajectory.GetComponent<FlareTrajectoryRenderer>();
        GameObject camera = Camera.main.gameObject;
        Spider spider = GameObject.FindWithTag("Enemy").GetComponent<Spider>();

        // Run rounds to whole frames: 1 s / 0.02 s gives 50 frames.
        Host.Run(1f);
        Say("intro: animation " + model.GetCurrentAnimation() + ", time scale " + Time.timeScale + ", fader alpha " + camera.GetComponent<LevelCinematics>().fader.color.a.ToString("F2"));
        // The intro's animator events, as the camera's animation clip would send them.
        camera.SendMessage("PlayerWakeup");
        while (camera.GetComponent<LevelCinematics>().fader.enabled) Host.Step();
        camera.SendMessage("ActivateMovement");
        Say("control handed over: controller enabled " + controller.enabled + ", level started " + GameController.LevelStarted + ", time scale " + Time.timeScale);

        Host.SetAxis("Vertical", 1f);
        Host.Run(1f);
        Say("walking: position " + player.transform.position + ", animation " + model.GetCurrentAnimation() + ", footsteps " + Host.Sounds.FindAll(s => s.StartsWith("step")).Count);
        Host.SetAxis("Vertical", 0f);

        // Pressing marks the key as down for the next frame only; Run(0.3f) then holds it for 15
        // frames.
        Host.SetKey(GameInputManager.FLARE, true);
        Host.Run(0.3f);
        GameObject flare = GameObject.FindWithTag("Flare");
        Say("flare lit: range " + flare.GetComponent<Light>().range.ToString("F3") + ", colour " + flare.GetComponent<Light>().color);
        Host.Run(0.5f);
        Say("aiming: line shown " + controller.trajectory.activeSelf + ", line end " + aim.GetEndPosition());
        Host.SetKey(GameInputManager.FLARE, false);
        Host.Run(0.7f);
        Vector3 landing = aim.GetEndPosition();
        Say("thrown: velocity " + flare.GetComponent<Rigidbody>().velocity + " toward " + landing);

        Host.SetAxis("Vertical", 1f);
        Host.Run(1f);
        Host.SetAxis("Vertical", 0f);
        // The host simulates no rigid bodies, so the flare is moved to the aimed end point by hand
        // before its contact is sent.
        flare.transform.position = landing;
        Host.Collide(flare, Scenes.LevelGround);
        Say("landed: flare light range " + flare.GetComponent<Light>().range + ", enemies chasing " + Enemy.ACTIVES);
        Host.Run(1.5f);
        Say("spider chases: at " + spider.transform.position + ", agent on " + spider.GetComponent<NavMeshAgent>().enabled + ", animation run " + spider.GetComponent<Animation>().IsPlaying("run"));

        Host.SetAxis("Vertical", 1f);
        while (Enemy.ACTIVES > 0) Host.Step();
        Say("left the light at " + player.transform.position + ": enemies chasing " + Enemy.ACTIVES + ", spider called off at " + spider.transform.position);
        while (player.transform.position.z < Scenes.LevelEnd.transform.position.z - 0.5f) Host.Step();
        Host.SetAxis("Vertical", 0f);
        Host.Trigger(player, Scenes.LevelEnd);
        Say("level end reached: controller enabled " + controller.enabled + ", camera follow " + camera.GetComponent<CameraMovement>().enabled);
        // 350 frames, longer than GameController's default endingTime of 6 s.
        Host.Run(7f);
        Say("loaded level: " + Application.loadedLevelName);
    }

    static void Say(string line)
    {
        Console.WriteLine(line);
    }
}
