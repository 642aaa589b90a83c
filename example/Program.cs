// The host's part: builds each level's objects from a text map, holds the keys read from
// standard input for the frames asked and prints what the screen would show.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static string[] maps;

    public static void Main(string[] args)
    {
        // With no arguments the two default maps are read from the program's own directory and
        // become build indices 0 and 1; otherwise each argument names one map file, in build
        // order.
        string dir = AppContext.BaseDirectory;
        Open((args.Length > 0 ? args : new[] { dir + "level0.txt", dir + "level1.txt" }).Select(File.ReadAllText).ToArray());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Step(line));
        }
    }

    // Starts the game on these maps, in build order, and loads the first.
    public static void Open(params string[] levels)
    {
        maps = levels;
        SceneManager.loader = Load;
        // LoadScene only records the index, and the frame below ends by handing it to Load, so the
        // level's objects exist only after that frame; objects of any level opened before are
        // destroyed then, once Load succeeds.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    // Runs one key line, "N key...": the keys held for N frames. Returns the state after them.
    public static string Step(string line)
    {
        // For "3 left space", left and space are held for three frames, and "0" runs no frame and
        // only reports; each frame's keys become the next frame's previous keys, so a key held on
        // across lines counts as pressed only on its first frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || !int.TryParse(words[0], out int frames))
        {
            return "expected: N key...";
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(words[1..]);
        }

        GameObject camera = GameObject.Find("Main Camera");
        string state = $"t={Time.time:0.00} scene={SceneManager.GetActiveScene().buildIndex} player={Show(GameObject.Find("Player"))}"
            + $" coins={GameObject.Find("Coins").GetComponent<TextMeshProUGUI>().text}";
        state += string.Concat(GameObject.FindGameObjectsWithTag("Enemy").Select(
            enemy => $" enemy={Show(enemy)}" + (enemy.transform.GetChild(0).gameObject.activeSelf ? " Egad" : "")));
        return state + $" camera={Show(camera)} music={(camera.GetComponent<AudioSource>().isPlaying ? "on" : "off")}";
    }

    static string Show(GameObject o) => $"({o.transform.position.x:0.00}, {o.transform.position.y:0.00})";

    // The scene loader: builds the map of the build index, where there is one.
    static bool Load(int index)
    {
        // A build index past the last map returns false, so SceneManager.Finish keeps the old
        // scene and its active index, which is what happens at the last level's door.
        if (index >= maps.Length)
        {
            Console.WriteLine($"no level {index}: the scene stays");
            return false;
        }
        string[] rows = maps[index].Replace("\r", "").TrimEnd('\n').Split('\n');
        var coins = Make("Coins", 0, 0);
        coins.AddComponent<TextMeshProUGUI>();
        coins.AddComponent<CoinUIController>();
        GameObject player = null;
        for (int y = 0; y < rows.Length; y++)
        {
            // Rows are read from the bottom so that y grows upward: in "P\n#" the ground is at y=0
            // and the player at y=1.
            string row = rows[^(y + 1)];
            // One box for each run of ground.
            foreach (Match run in Regex.Matches(row, "#+"))
            {
                // Each character is a unit cell centred on its column, so a run over columns 2 to
                // 4 gets centre 2 + (3 - 1) / 2 = 3 and width 3, spanning 1.5 to 4.5.
                var ground = Make("Ground", run.Index + (run.Length - 1) / 2f, y);
                ground.layer = LayerMask.NameToLayer("groundLayer");
                ground.AddComponent<BoxCollider2D>().size = new(run.Length, 1);
            }
            for (int x = 0; x < row.Length; x++)
            {
                if (row[x] == 'P')
                {
                    player = Make("Player", x, y, "Player");
                    player.AddComponent<Rigidbody2D>();
                    player.AddComponent<CircleCollider2D>();
                    var sword = player.AddComponent<CapsuleCollider2D>();
                    (sword.size, sword.isTrigger, sword.enabled) = (new(3, 1), true, false);
                    player.AddComponent<Animator>();
                    var control = player.AddComponent<NewCharacterController>();
                    (control.startPosition, control.speed, control.jumpForce) = (player.transform.position, 20, 30);
                    (control.fallMultiplier, control.maxJumpTime) = (1.5f, 0.3f);
                    player.AddComponent<SwordBehaviour>();
                    Make("Sprite", x, y).transform.SetParent(player.transform);
                }
                else if (row[x] == 'E')
                {
                    var enemy = Make("Enemy", x, y, "Enemy");
                    enemy.AddComponent<Rigidbody2D>();
                    enemy.AddComponent<BoxCollider2D>();
                    var ai = enemy.AddComponent<EnemyBackAndForthAI>();
                    (ai.minPoint, ai.maxPoint) = (new(x - 3, y, 0), new(x + 3, y, 0));
                    Make("Egad", x, y + 1).transform.SetParent(enemy.transform);
                }
                else if (row[x] == 'C')
                {
                    var coin = Make("Coin", x, y);
                    var body = coin.AddComponent<CircleCollider2D>();
                    (body.radius, body.isTrigger) = (0.3f, true);
                    coin.AddComponent<Animator>();
                    coin.AddComponent<CoinBehaviour>().coinCount = coins;
                    coin.AddComponent<PickupClip>();
                }
                else if (row[x] == 'D')
                {
                    var door = Make("Door", x, y);
                    door.AddComponent<BoxCollider2D>().isTrigger = true;
                    door.AddComponent<DoorBehaviour>();
                }
            }
        }
        // The camera is built after all rows so that the player is known; a map therefore needs a
        // P, and with several P's the last one read, topmost and then rightmost, is followed.
        var camera = Make("Main Camera", 0, 0);
        var follow = camera.AddComponent<CameraBehaviour>();
        (follow.target, follow.offset) = (player.transform, new(0, 1, -10));
        (follow.min, follow.max) = (new(4, 2, -10), new(rows.Max(r => r.Length) - 5, rows.Length, -10));
        camera.AddComponent<AudioSource>();
        return true;
    }

    static GameObject Make(string name, float x, float y, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new(x, y, 0);
        return o;
    }
}

// Plays the coin's pickup clip: its end event calls Death half a second after "coinGet" is set.
public class PickupClip : MonoBehaviour
{
    /// <summary>
    /// A negative end means the clip has not started; the first Update that sees coinGet set fixes
    /// Death half a second on, so a flag seen at t=1.00 brings Death at the first frame with t of
    /// 1.50 or later.
    /// </summary>
    float end = -1;

    void Update()
    {
        if (end < 0 && GetComponent<Animator>().GetBool("coinGet"))
        {
            end = Time.time + 0.5f;
        }
        else if (end >= 0 && Time.time >= end)
        {
            GetComponent<CoinBehaviour>().Death();
        }
    }
}
