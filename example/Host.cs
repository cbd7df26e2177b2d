// Does Unity's part for the scripts in src/: loads the scenes that Scenes.cs builds, runs frames,
// and takes typed commands in place of touches and of Unity's physics. After each command it
// prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    // 20 frames a second.
    private const float FrameSeconds = 0.05f;

    public static void Main()
    {
        Start();
        Console.Write(Screen());
        string line;
        // Stops at the end of input, or on quit with any surrounding spaces.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Execute(line));
        }
    }

    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // LoadScene only records the name, so this zero-length frame builds the scene at its end
        // and then runs the new objects' Awakes and Starts. That gives the first Screen something
        // to show, and scaled time stays at zero.
        Engine.RunFrame(0f);
    }

    public static string Execute(string command)
    {
        // Splitting only at the first space keeps the rest of the line as one argument: "click
        // Play" gives "click" and " Play", which the next line trims to "Play".
        string[] words = command.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                // FindObjectsOfType sees only objects active in the hierarchy, so of the several
                // Home buttons only one on a shown screen can match; among several matches, the
                // one made first wins.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == arg);
                if (button == null)
                    return "There is no button " + arg + " on the screen.\n";
                button.onClick.Invoke();
                // This one frame lets a scene switch, Start or Invoke that the click caused take
                // effect before the screen is printed.
                Engine.RunFrame(FrameSeconds);
                break;
            case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // wait 1 runs 20 frames of 0.05 seconds, wait 0.02 rounds to 0 and runs none, and
                // a negative time runs none.
                for (int frames = (int)Math.Round(seconds / FrameSeconds); frames > 0; frames--)
                {
                    Engine.RunFrame(FrameSeconds);
                }
                break;
            case "enter":
                // As Unity's physics would when the car drives into the active checkpoint.
                GameObject car = Engine.Objects.FirstOrDefault(o => (o.name == arg || o.name == arg + "(Clone)") && o.activeInHierarchy && o.GetComponent<Collider>());
                // This is the first active checkpoint in creation order; a picked one hides itself
                // and so drops out.
                Checkpoint checkpoint = UnityEngine.Object.FindObjectsOfType<Checkpoint>().FirstOrDefault();
                if (car == null || checkpoint == null)
                    return "There is no car " + arg + " or no active checkpoint.\n";
                checkpoint.gameObject.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
                Engine.RunFrame(FrameSeconds);
                break;
            default:
                // Also reached by wait when its argument is not a number, because the case guard
                // then fails.
                return "Commands: click NAME, wait SECONDS, enter CAR, quit\n";
        }
        return Screen();
    }

    // The scene, then each active object indented under its parent.
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("== " + SceneManager.GetActiveScene().name + " == time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture) + (AudioListener.pause ? ", audio paused" : ", audio on"));
        foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null))
        {
            Print(root.transform, "", screen);
        }
        return screen.ToString();
    }

    private static void Print(Transform t, string indent, StringBuilder screen)
    {
        // An inactive object hides its whole subtree, just as activeInHierarchy does for
        // FindObjectsOfType.
        if (!t.gameObject.activeSelf)
            return;
        screen.Append(indent + t.gameObject.name);
        if (t.gameObject.GetComponent<Button>())
            screen.Append(" [button]");
        Text text = t.gameObject.GetComponent<Text>();
        if (text)
            screen.Append(" \"" + text.text + "\"");
        Slider slider = t.gameObject.GetComponent<Slider>();
        if (slider)
            screen.Append(" value " + slider.value.ToString(CultureInfo.InvariantCulture));
        // Position and rotation are printed only when they are not all zero.
        if (!t.position.Equals(default(Vector3)))
            screen.Append(" at " + t.position);
        if (!t.rotation.eulerAngles.Equals(default(Vector3)))
            screen.Append(" turned " + t.rotation.eulerAngles);
        screen.AppendLine();
        for (int i = 0; i < t.childCount; i++)
        {
            Print(t.GetChild(i), indent + "  ", screen);
        }
    }
}
