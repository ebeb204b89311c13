/*
 * Runs a networked match: the host reads the match rules from PlayerPrefs in Start, and SetupGame,
 * called for a joining player, pushes them to every client through RpcSetupGame, which activates a
 * map, spawns mode objects on the server, places the player on a team and configures its Stats.
 * During play, other components report events through Objective, which tallies kills, points and
 * team scores and broadcasts them. RpcWin and the polling coroutines end the match, and BackToMenu
 * shuts the network down and reloads scene 0. State such as inProgress, blue, red, points and
 * kills is mirrored to clients by ClientRpc calls, so most methods branch on isServer and
 * isLocalPlayer. The class also drives the pause menu, the volume settings, Swarm wingman
 * purchases and the resurrection of saved Swarm connections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : NetworkBehaviour
{
    /// <summary>
    /// BackToMenu, EndSwarm, ToMenu and RpcReplay destroy this object before loading a scene.
    /// </summary>
    public GameObject networkManager;
    /// <summary>
    /// RpcSetupGame sets this to world and then to the chosen map. Children are read by index:
    /// child 0 holds the spawn points, child 1 the gun spawners, child 2 the solo flag and child 3
    /// the team flags. Named children "Hills", "MobSpawners" and "Win Camera" are looked up by
    /// name.
    /// </summary>
    public GameObject activeMap;
    public GameObject garden, castle, city, skiLift, jungle, arena, world;
    /// <summary>
    /// Every mode check compares this string with an exact mode name, so a misspelt name matches no
    /// branch. It stays empty until Start reads the host's prefs or RpcSetupGame assigns it.
    /// </summary>
    public string gamemode = "";

    /// <summary>
    /// Start fills these from the comma-separated "Rules" pref, in index order 0 to 9. On clients
    /// they keep their inspector values until RpcSetupGame overwrites the ones it receives.
    /// </summary>
    public string map;
    public string startGun;
    public int scoreToWin;
    /// <summary>
    /// points and kills hold the local player's own tallies on each client. AI tallies live in
    /// aiKills and aiPoints on the server instead.
    /// </summary>
    public int points;
    public int kills;
    /// <summary>
    /// Team scores. The server increments them in Objective and SurvivalTimer, and
    /// RpcUpdateTeamScores copies its values onto every client.
    /// </summary>
    public int blue;
    public int red;
    /// <summary>
    /// SetupGame hands this to each joining player. RpcSetupGame starts the Elimination, KOTH and
    /// CTF end checks only when it is above zero.
    /// </summary>
    public int lives;
    public int speed;
    public int acc;
    public int maxHP;
    public bool teams;
    public string gunMode;
    public bool usingAmmo;

    public Text playerWins, blueWins, redWins, scoreText, teamScoreText, startGameButtonText;
    public GameObject blueOrRed, winnerText;
    public CustomDiscovery CD;
    public CustomNetManager NM;

    public GameObject blueSpawn, redSpawn, neutralSpawn;
    public GameObject dodgeBallWall, droneBall, droneBallNet;
    public GameObject blueCham, redCham;
    public Canvas startGame;

    public Text notEnoughPlayers;

    /// <summary>
    /// False in the lobby. RpcStartGame, a Sandbox setup or a late-join RpcSetupGame sets it to
    /// true, and RpcWin or RpcSetInProgress clears it. Update, SurvivalTimer and CheckForSurvivors
    /// all read it.
    /// </summary>
    public bool inProgress;

    // AI stuff
    public int aiCount;
    /// <summary>
    /// These are indexed by AIPlayer.id, which StartGame assigns as 0 to aiCount-1. Only the server
    /// writes to them.
    /// </summary>
    public int[] aiKills, aiPoints;
    public GameObject playerPrefab, aiPrefab;
    /// <summary>
    /// Start parses this with the invariant culture, so a rule like "1.5" reads the same whatever
    /// the machine's locale.
    /// </summary>
    public float aiDifficulty = 1f;
    public GameObject KOTHPrefab;

    // Swarm resurrects
    public List<NetworkConnection> redTeam, blueTeam
;

    // Menu and debug
    public GameObject menu, settings, menuConfirm, quitConfirm;
    /// <summary>
    /// Start copies the saved volumes into these only when the prefs already exist. On a first run
    /// the sliders keep their scene values.
    /// </summary>
    public Slider effectsVolSlider, musicVolSlider;

    // Hirelings
    public GameObject hire, lenses, permanentUnlock, replayButton;
    /// <summary>
    /// HireWingman shows this field, and ChangeWingmanName sends its text to the server.
    /// </summary>
    public InputField wingmanName;
    /// <summary>
    /// The host creates this in RpcSetupGame for King Of The Hill. SetupGame then calls DelayedShow
    /// on it for each later joiner.
    /// </summary>
    public GameObject theKOTH;

    public RawImage hireLens;
    public Text hireText, lensText;


    void Start()
    {
        // A missing EffectsVol key marks a first run: both volumes default to 0.5 and the
        // permanent wingman starts locked.
        if (!PlayerPrefs.HasKey("EffectsVol"))
        {
            PlayerPrefs.SetFloat("EffectsVol", .5f);
            PlayerPrefs.SetFloat("MusicVol", .5f);
            PlayerPrefs.SetInt("Wingman", 0);
        }
        else
        {
            effectsVolSlider.value = PlayerPrefs.GetFloat("EffectsVol");
            musicVolSlider.value = PlayerPrefs.GetFloat("MusicVol");
        }

        // Only a host parses rules. Every other instance keeps its defaults until RpcSetupGame
        // arrives.
        if (PlayerPrefs.GetInt("Host") == 1)
        {
            gamemode = PlayerPrefs.GetString("Gamemode");
            // The rules string needs at least twelve entries. A shorter list throws an index
            // error, and a malformed number or bool makes Parse throw, so Start stops partway.
            string[] rules = PlayerPrefs.GetString("Rules").Split(',');
            map = rules[0];
            scoreToWin = int.Parse(rules[1]);
            lives = int.Parse(rules[2]);
            gunMode = rules[3];
            teams = bool.Parse(rules[4]);
            startGun = rules[5];
            speed = int.Parse(rules[6]);
            acc = int.Parse(rules[7]);
            usingAmmo = bool.Parse(rules[8]);
            maxHP = int.Parse(rules[9]);

            aiCount = int.Parse(rules[10]);
            // Parsing with the invariant culture keeps "1.5" from failing or misreading on locales
            // that use a comma as the decimal separator.
            aiDifficulty = float.Parse(rules[11], CultureInfo.InvariantCulture);
            aiKills = new int[aiCount];
            aiPoints = new int[aiCount];
            for (int i = 0; i < aiKills.Length; i++) { aiKills[i] = 0; aiPoints[i] = 0; }

            redTeam = new List<NetworkConnection>();
            blueTeam = new List<NetworkConnection>();

            // The start button appears only on the host's server instance and only before a match
            // has begun.
            if (!inProgress && isServer) startGame.enabled = true;
        }

        // GetInt returns 0 when no lens count has been saved yet.
        lensText.text = "" + PlayerPrefs.GetInt("Lenses");
        // In Swarm the hire panel appears. With the permanent wingman unlocked it drops the lens
        // price; otherwise it shows the lens cost and the permanent-unlock offer.
        if (gamemode == "Swarm")
        {
            hire.SetActive(true);

            if (PlayerPrefs.GetInt("Wingman") == 1)
            {
                hireLens.enabled = false;
                hireText.text = "Active your wingman!";
            }
            else
            {
                lenses.SetActive(true);
                permanentUnlock.SetActive(true);
            }
        }
    }


    void Update()
    {
        // This runs every frame on the server, before start, in team games only. It hides the
        // start button while the pause menu is open.
        if (isServer && !inProgress && teams)
        {
            if (menu.activeSelf) startGame.enabled = false;
            else startGame.enabled = true;

            bool pickingTeams = false;
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject x in players)
            {
                // AI players carry the Player tag too. A single "Neutral" player among any number
                // keeps the button locked on "Choose your Teams".
                if (x.GetComponent<Health>().teamColor == "Neutral")
                    pickingTeams = true;
            }

            if (pickingTeams)
            {
                startGameButtonText.text = "Choose your Teams";
                startGameButtonText.transform.parent.GetComponent<Button>().enabled = false;
            }
            else
            {
                startGameButtonText.text = "Start Game";
                startGameButtonText.transform.parent.GetComponent<Button>().enabled = true;
            }
        }
    }

    // Setting up the game & map for users that are joining in.
    public void SetupGame(GameObject player)
    {
        Debug.Log("player joined");
        // The server sets the joiner's lives directly and sends them to the clients through
        // RpcSetLives.
        player.GetComponent<Health>().lives = lives;
        player.GetComponent<Health>().RpcSetLives(lives);
        // lives and maxHP are not parameters, so RpcSetupGame uses each receiving client's own
        // field values for them. Passing inProgress lets a late joiner start with controls
        // enabled.
        RpcSetupGame(gamemode, player, map, teams, scoreToWin, startGun, speed, acc, usingAmmo, gunMode, inProgress);

        // Each AI redraws itself so the newly joined client sees its current look.
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (x.GetComponent<AIPlayer>() != null)
            {
                x.GetComponent<AIPlayer>().Redraw();
            }
        }

        if (gamemode == "King Of The Hill")
            theKOTH.GetComponent<KOTH>().DelayedShow();
    }

    /// <summary>
    /// Runs on every client for each join, with the joining player's object. The map, team choice
    /// and shared spawns are gated on that object being the receiving client's local player, so
    /// existing clients mostly just update the copy of the newcomer.
    /// </summary>
    [ClientRpc]
    void RpcSetupGame(string gamemode, GameObject player, string map, bool teamsEnabled, int scoreNeeded, string startGun
        , int spe, int accel, bool ammo, string gunMode, bool inProg)
    {
        // This copies the server's flag onto every client.
        inProgress = inProg;

        if (inProgress)
        {
            // A game already under way enables Movement only on the owning client, but Combat on
            // every copy of the player.
            if (player.GetComponent<NetworkIdentity>().isLocalPlayer) player.GetComponent<Movement>().enabled = true;
            player.GetComponent<Combat>().enabled = true;
        }

        if (player != null && player.GetComponent<NetworkIdentity>() != null)
        {
            if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                Debug.Log("Getting info");

                // Replay style games
                if (lives >= 1) player.GetComponent<Health>().livesText.text = "Lives: " + lives;

                // Set up the map.
                NM.gameObject.SetActive(true);
                this.gamemode = gamemode;
                this.gunMode = gunMode;

                // World is the fallback, so activeMap is never left unset when the map string
                // matches no case.
                activeMap = world;

                // Child 0 of each map holds the spawns in the order blue, red, neutral. Arena has
                // no neutral spawn, so neutralSpawn keeps whatever it held before, and World
                // assigns no spawn points at all.
                switch (map)
                {
                    case ("Garden"):
                        garden.SetActive(true);
                        blueSpawn = garden.transform.GetChild(0).GetChild(0).gameObject;
                        redSpawn = garden.transform.GetChild(0).GetChild(1).gameObject;
                        neutralSpawn = garden.transform.GetChild(0).GetChild(2).gameObject;
                        activeMap = garden;
                        break;

                    case ("Castle"):
                        castle.SetActive(true);
                        blueSpawn = castle.transform.GetChild(0).GetChild(0).gameObject;
                        redSpawn = castle.transform.GetChild(0).GetChild(1).gameObject;
                        neutralSpawn = castle.transform.GetChild(0).GetChild(2).gameObject;
                        activeMap = castle;
                        break;

                    case ("City"):
                        city.SetActive(true);
                        blueSpawn = city.transform.GetChild(0).GetChild(0).gameObject;
                        redSpawn = city.transform.GetChild(0).GetChild(1).gameObject;
                        neutralSpawn = city.transform.GetChild(0).GetChild(2).gameObject;
                        activeMap = city;
                        break;

                    case ("SkiLift"):
                        skiLift.SetActive(true);
                        blueSpawn = skiLift.transform.GetChild(0).GetChild(0).gameObject;
                        redSpawn = skiLift.transform.GetChild(0).GetChild(1).gameObject;
                        neutralSpawn = skiLift.transform.GetChild(0).GetChild(2).gameObject;
                        activeMap = skiLift;
                        break;

                    case ("Jungle"):
                        jungle.SetActive(true);
                        blueSpawn = jungle.transform.GetChild(0).GetChild(0).gameObject;
                        redSpawn = jungle.transform.GetChild(0).GetChild(1).gameObject;
                        neutralSpawn = jungle.transform.GetChild(0).GetChild(2).gameObject;
                        activeMap = jungle;
                        break;

                    case ("Arena"):
                        arena.SetActive(true);
                        blueSpawn = arena.transform.GetChild(0).GetChild(0).gameObject;
                        redSpawn = arena.transform.GetChild(0).GetChild(1).gameObject;
                        activeMap = arena;
                        break;

                    case ("World"):
                        world.SetActive(true);
                        activeMap = world;
                        break;
                }
            }

            // Load the gamemode here.
            activeMap.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("MusicVol");
            // Sandbox skips teams, shared spawns and the stat setup below. It enables the player's
            // missions and controls and marks the game in progress straight away.
            if (gamemode == "Sandbox")
            {
                player.GetComponent<MissionManager>().enabled = true;
                startGame.gameObject.SetActive(false);
                inProgress = true;

                if (player.GetComponent<NetworkIdentity>().isLocalPlayer) player.GetComponent<Movement>().enabled = true;
                player.GetComponent<Combat>().enabled = true;
                return;
            }


            // Neutral things
            if (isServer && player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                // Every child of map child 1 is network-spawned and its GunSpawner enabled.
                foreach (Transform t in activeMap.transform.GetChild(1))
                {
                    NetworkServer.Spawn(t.gameObject);
                    t.GetComponent<GunSpawner>().enabled = true;
                }

                // With teams, every child of map child 3 becomes a flag. Without teams, only the
                // first child of map child 2 is spawned.
                if (gamemode == "Capture The Flag")
                {
                    if (teamsEnabled)
                    {
                        activeMap.transform.GetChild(3).gameObject.SetActive(true);
                        foreach (Transform t in activeMap.transform.GetChild(3))
                        {
                            NetworkServer.Spawn(t.gameObject);
                            t.GetComponent<GunSpawner>().enabled = true;
                            Debug.Log("Spawn flag " + t.name);
                        }
                    }
                    else
                    {
                        activeMap.transform.GetChild(2).gameObject.SetActive(true);
                        NetworkServer.Spawn(activeMap.transform.GetChild(2).GetChild(0).gameObject);
                        activeMap.transform.GetChild(2).GetChild(0).gameObject.GetComponent<GunSpawner>().enabled = true;
                    }
                }

                if (gamemode == "King Of The Hill")
                {
                    // The KOTH instance gets the map's "Hills" object and a reference back to this
                    // manager, which it later reports through.
                    theKOTH = Instantiate(KOTHPrefab);
                    NetworkServer.Spawn(theKOTH);
                    theKOTH.GetComponent<KOTH>().hills = activeMap.transform.Find("Hills").gameObject;
                    theKOTH.GetComponent<KOTH>().manager = GetComponent<GameManager>();
                }

                // Infected starts the 5-second SurvivalTimer loop and hides the personal score.
                if (gamemode == "Infected")
                {
                    StartCoroutine(SurvivalTimer());
                    scoreText.enabled = false;
                }

                // The scene's drone ball is spawned only in Drone Ball. Every other mode hides
                // both the ball and its net.
                if (gamemode == "Drone Ball")
                {
                    droneBall.SetActive(true);
                    NetworkServer.Spawn(droneBall);
                }
                else
                {
                    droneBall.SetActive(false);
                    droneBallNet.SetActive(false);
                }

                if (gamemode == "Dodgeball")
                {
                    // Two Cham objects are placed mirrored at x = 3 and x = -3 with the same
                    // rotation.
                    GameObject r = Instantiate(redCham, new Vector3(3f, -.5f, 0), Quaternion.Euler(90f, 0, -90f));
                    GameObject b = Instantiate(blueCham, new Vector3(-3f, -.5f, 0), Quaternion.Euler(90f, 0, -90f));
                    NetworkServer.Spawn(r);
                    NetworkServer.Spawn(b);

                    r.GetComponent<Cham>().enabled = true;
                    b.GetComponent<Cham>().enabled = true;

                }

                // Swarm spawns MobSpawners as one object driven by Swarm. In Stats gun mode for
                // any other mode, each child spawner is spawned and enabled separately.
                if (gamemode == "Swarm")
                {
                    NetworkServer.Spawn(activeMap.transform.Find("MobSpawners").gameObject);
                    activeMap.transform.Find("MobSpawners").GetComponent<Swarm>().enabled = true;
                }

                if (gunMode == "Stats" && gamemode != "Swarm")
                {
                    foreach (Transform t in activeMap.transform.Find("MobSpawners"))
                    {
                        NetworkServer.Spawn(t.gameObject);
                        t.GetComponent<Spawner>().enabled = true;
                    }
                }
            }

            // Team placement runs only on the joiner's own client, because JoinTeam moves and
            // recolours the local player.
            if (teamsEnabled && player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                switch (gamemode)
                {
                    case ("Elimination"):
                    case ("Dodgeball"):
                    case ("Capture The Flag"):
                    case ("King Of The Hill"):
                    case ("King Of The Kill"):
                    case ("Drone Ball"):
                        // A player still "Neutral" in these modes sees the blue/red picker and
                        // spectates until JoinTeam turns spectate off.
                        if (player.GetComponent<Health>().teamColor == "Neutral")
                        {
                            blueOrRed.SetActive(true);
                            player.GetComponent<Stats>().spectate = true;
                        }

                        if (gamemode == "Dodgeball") dodgeBallWall.SetActive(true);
                        if (gamemode == "Dodgeball") droneBall.SetActive(false);
                        break;

                    case ("Cops And Robbers"):
                        // The count includes every Player already marked Blue. With 0 the joiner
                        // becomes Blue, with 3 or more Red, and with 1 or 2 a coin flip decides,
                        // since Random.Range(0, 2) returns 0 or 1.
                        int numBlue = 0;
                        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
                        {
                            if (x.GetComponent<Health>().teamColor == "Blue") numBlue++;
                        }

                        if (numBlue == 0) JoinTeam("Blue");
                        else if (numBlue > 2) JoinTeam("Red");
                        else
                        {
                            int team = Random.Range(0, 2);
                            if (team == 1) JoinTeam("Blue");
                            if (team == 0) JoinTeam("Red");
                        }
                        break;

                    case ("Infected"):
                        // Every joiner starts as a Red survivor; ChooseZombie later moves one
                        // player to Blue.
                        JoinTeam("Red");
                        break;

                    case ("Swarm"):
                        JoinTeam("Blue");
                        break;
                }

            }

            // The team scoreboard is hidden in free-for-all games.
            if (!teamsEnabled) teamScoreText.enabled = false;

            // Every client stores the team flag and the score target, which the win checks compare
            // against.
            teams = teamsEnabled;
            scoreToWin = scoreNeeded;

            // Change their equipped weapon
            Stats stats = player.GetComponent<Stats>();
            // The current model is undrawn before the start gun and stats change. Upgrade("None")
            // is applied after the gun is equipped.
            stats.UnDraw();
            player.GetComponent<Combat>().usingAmmo = ammo;
            stats.startGun = startGun;
            stats.health = maxHP;
            stats.speed = spe;
            stats.acceleration = accel;
            stats.EquipStartGun();
            stats.Upgrade("None");

            // In Stats gun mode the joiner's stats page is shown.
            if (gunMode == "Stats")
            { player.GetComponent<Stats>().statsPage.SetActive(true); }

            // When someone other than the host joins, the server redraws every Gun, PowerUp and
            // Flag so the newcomer sees their state.
            if (isServer && !player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                RedrawItems();
            }


            // Set up the score text
            if (gamemode == "Capture The Flag") scoreText.text = "Captures : " + points + "\nKills : " + kills;
            else if (gamemode == "King Of The Hill") scoreText.text = "Points : " + points + "\nKills : " + kills;
            else if (gamemode == "Drone Ball") scoreText.text = "Scores : " + points;
            else scoreText.text = "Kills : " + kills;

            // Set up the ending conditions once, as the host's own drone joins, and check every 2 seconds.
            if (isServer && lives > 0 && player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                // Infected, Dodgeball and Swarm start their end checks from StartGame instead.
                if (gamemode == "Elimination" || gamemode == "King Of The Hill" || gamemode == "Capture The Flag")
                {
                    StartCoroutine(CheckForSurvivors());
                }
            }



            // isLocalPlayer here is the GameManager's own flag, not the joining player's. When it
            // holds on a client, the server is asked to rebroadcast inProgress.
            if (isLocalPlayer && !isServer)
            {
                CmdGetInProgress();
            }
        }
    }


    /// <summary>
    /// The server entry point for match events. type is an event string such as "Kill", "Solo",
    /// "Contest", "Capture", "Blue", "Red" or "Survive", and source is the player credited. A type
    /// a mode doesn't handle changes no tally but still triggers the team-score broadcast at the
    /// end.
    /// </summary>
    [Server]
    public void Objective(string type, int amount, GameObject source)
    {
        switch (gamemode)
        {
            // Elimination
            case ("Elimination"):
                // Check if players won
                if (type == "Kill")
                {
                    // In Elimination a kill is worth 100 points plus one kill. With teams and
                    // scoreToWin 10, a side's tenth kill makes its team count reach 10 and wins at
                    // once.
                    RpcAddPoints(source, 100);
                    RpcAddKill(source);

                    // The 0.75-second delay gives the RPCs just sent time to update the tallies
                    // that the check reads.
                    StartCoroutine(DelayedScoreCheck(true, source));

                    if (teams)
                    {
                        if (source.GetComponent<Health>().teamColor == "Blue")
                        {
                            blue++;
                            if (blue >= scoreToWin) RpcWin(source, "Blue");
                        }
                        else
                        {
                            red++;
                            if (red >= scoreToWin) RpcWin(source, "Red");
                        }
                    }
                }
                break;

            // KOTH
            case ("King Of The Hill"):
                if (type == "Kill")
                {
                    RpcAddKill(source);
                }
                // "Solo" is a personal hill point that can win alone. "Contest" scores only in
                // team games, and "Blue" and "Red" advance the team counts.
                if (type == "Solo")
                {
                    RpcAddPoints(source, 1);
                    StartCoroutine(DelayedScoreCheck(false, source));
                }
                if (type == "Contest")
                {
                    if (teams) RpcAddPoints(source, 1);
                }
                if (type == "Blue")
                {
                    blue++;
                    if (blue >= scoreToWin) RpcWin(source, "Blue");
                }
                if (type == "Red")
                {
                    red++;
                    if (red >= scoreToWin) RpcWin(source, "Red");
                }
                break;

            // CTF
            case ("Capture The Flag"):
                if (type == "Kill")
                {
                    RpcAddKill(source);
                }
                // A capture is one point and can win solo through the score check. With teams, it
                // also advances the capturer's side, and any colour other than Blue counts as Red.
                if (type == "Capture")
                {
                    RpcAddPoints(source, 1);
                    StartCoroutine(DelayedScoreCheck(false, source));

                    if (teams)
                    {
                        if (source.GetComponent<Health>().teamColor == "Blue")
                        {
                            blue++;
                            if (blue >= scoreToWin) RpcWin(source, "Blue");
                        }
                        else
                        {
                            red++;
                            if (red >= scoreToWin) RpcWin(source, "Red");
                        }
                    }
                }
                break;

            // Dodgeball
            case ("Dodgeball"):
                if (type == "Kill")
                {
                    RpcAddKill(source);
                }
                break;

            case ("Cops And Robbers"):
                break;

            // Infected
            case ("Infected"):
                if (type == "Kill")
                {
                    RpcAddKill(source);
                }
                break;

            // Every Swarm event counts as a kill, whatever its type.
            case ("Swarm"):
                RpcAddKill(source);
                break;

            case ("Drone Ball"):
                // In Drone Ball the type names the team that scored. The team count rises
                // regardless, but source gets a personal point only if it is on that team.
                if (type == "Blue")
                {
                    blue++;
                    if (source.GetComponent<Health>().teamColor == "Blue") RpcAddPoints(source, 1);
                    if (blue >= scoreToWin) RpcWin(source, "Blue");
                }
                else if (type == "Red")
                {
                    red++;
                    if (source.GetComponent<Health>().teamColor == "Red") RpcAddPoints(source, 1);
                    if (red >= scoreToWin) RpcWin(source, "Red");
                }
                break;
        }

        // Update the scoring here
        if (teams && gamemode != "Swarm") RpcUpdateTeamScores(blue, red);
    }

    [ClientRpc]
    void RpcUpdateTeamScores(int blue, int red)
    {
        // The server's counts overwrite each client's, keeping all scoreboards equal to the
        // host's.
        this.blue = blue;
        this.red = red;
        teamScoreText.text = "Blue : " + blue + "\nRed : " + red;
    }

    IEnumerator DelayedScoreCheck(bool checkKills, GameObject player)
    {
        // The check runs once, 0.75 s after the Objective call that scheduled it.
        yield return new WaitForSeconds(.75f);
        if (checkKills) RpcCheckKills(player);
        else RpcCheckScore(player);
    }

    [ClientRpc]
    void RpcCheckKills(GameObject player)
    {
        // The server checks an AI scorer against its tally by id. A human scorer is checked only
        // on the client that owns it, against that client's own kills.
        if (isServer && player.GetComponent<AIPlayer>() != null)
        {
            if (aiKills[player.GetComponent<AIPlayer>().id] >= scoreToWin) Win(player);
        }


        if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
        {
            if (kills >= scoreToWin) player.GetComponent<Stats>().Win();
        }
    }

    [ClientRpc]
    void RpcCheckScore(GameObject player)
    {
        if (isServer && player.GetComponent<AIPlayer>() != null)
        {
            if (aiPoints[player.GetComponent<AIPlayer>().id] >= scoreToWin) Win(player);
        }


        if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
        {
            if (points >= scoreToWin) player.GetComponent<Stats>().Win();
        }
    }

    [ClientRpc]
    public void RpcAddKill(GameObject player)
    {
        // AI players
        if (player.GetComponent<AIPlayer>() != null && isServer && gamemode != "Swarm")
        {
            aiKills[player.GetComponent<AIPlayer>().id]++;
        }

        // Real players
        else if (player.GetComponent<Combat>() != null)
        {
            // Only the owning client increments its kills, so each client's kills counts its own
            // player alone.
            if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                kills++;
                if (gamemode == "Capture The Flag") scoreText.text = "Captures : " + points + "\nKills : " + kills;
                else if (gamemode == "King Of The Hill") scoreText.text = "Points : " + points + "\nKills : " + kills;
                else scoreText.text = "Kills : " + kills;
            }
        }
    }

    [ClientRpc]
    public void RpcAddPoints(GameObject player, int amount)
    {
        // AI players
        if (player.GetComponent<AIPlayer>() != null && isServer)
        {
            aiPoints[player.GetComponent<AIPlayer>().id] += amount;
        }

        // Real players
        else if (player.GetComponent<Combat>() != null)
        {
            if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                points += amount;
                if (gamemode == "Capture The Flag") scoreText.text = "Captures : " + points + "\nKills : " + kills;
                else if (gamemode == "King Of The Hill") scoreText.text = "Points : " + points + "\nKills : " + kills;
                else if (gamemode == "Drone Ball") scoreText.text = "Scores : " + points;
            }
        }
    }

    /// <summary>
    /// "None" matches neither team case in BackToMenu, so the winner is announced as a single
    /// player.
    /// </summary>
    [Server]
    public void Win(GameObject player)
    {
        RpcWin(player, "None");
    }

    [ClientRpc]
    void RpcWin(GameObject player, string color)
    {
        // A win ends the game, so the checks that run while it is in progress fire no more wins.
        inProgress = false;
        winnerText.SetActive(true);
        GameObject _player = null;

        // A null player, which the solo check can pass when nobody remains, skips the name line.
        if (!teams && player != null)
        {
            playerWins.text = player.GetComponent<Health>().playerName.text + " Wins !";
        }

        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
        {
            // A Player without Combat is treated as an AI, and its AIPlayer and Turret are
            // switched off on every client. Human controls are disabled only on the owning client.
            if (p.GetComponent<Combat>() != null)
            {
                if (p.GetComponent<NetworkIdentity>().isLocalPlayer)
                {
                    p.GetComponent<Movement>().cam.enabled = false;
                    p.GetComponent<Movement>().enabled = false;
                    p.GetComponent<Combat>().enabled = false;
                }
            }
            else
            {
                p.GetComponent<AIPlayer>().enabled = false;
                p.GetComponent<Turret>().enabled = false;
            }

            // The local player is kept so BackToMenu can hide its HUD.
            if (p.GetComponent<NetworkIdentity>().isLocalPlayer) _player = p;
        }

        // player is the winner, _player is this client's own player and color the winning side.
        StartCoroutine(BackToMenu(player, _player, color));
    }

    IEnumerator BackToMenu(GameObject winner, GameObject player, string color)
    {
        // Only the host gets the replay button, which calls Replay for everyone.
        if (isServer) replayButton.SetActive(true);

        if (teams)
        {
            switch (color)
            {
                case ("Blue"):
                    blueWins.enabled = true;
                    blueWins.transform.parent.gameObject.SetActive(true);
                    if (gamemode == "Infected") blueWins.text = "Zombies win";
                    if (gamemode == "Swarm")
                    {
                        // points holds the last wave number from RpcUpdateWave, so reaching wave 7
                        // shows "Survived 6 Waves!".
                        blueWins.text = "Survived " + (points - 1) + " Waves!";
                        blueWins.color = Color.yellow;
                    }
                    break;

                case ("Red"):
                    redWins.enabled = true;
                    redWins.transform.parent.gameObject.SetActive(true);
                    if (gamemode == "Infected") redWins.text = "Survivors win";
                    break;
            }
        }
        else if (winner != null)
        {
            playerWins.text = winner.GetComponent<Health>().playName + "\nW ins !";
            playerWins.enabled = true;
            playerWins.transform.parent.gameObject.SetActive(true);
        }

        // Team wins from the survival checks pass this manager as the winner, so those wins and a
        // null winner use the map's Win Camera instead of the winner's.
        if (winner != gameObject && winner != null) winner.transform.Find("Win Camera").gameObject.SetActive(true);
        else activeMap.transform.Find("Win Camera").gameObject.SetActive(true);

        if (player != null) player.transform.Find("HUD").gameObject.SetActive(false);
        transform.GetChild(0).Find("Basic").gameObject.SetActive(false);

        // After 5 seconds the host waits one more second, while a client shuts down its network.
        // Both then destroy the network manager and reload scene 0.
        yield return new WaitForSeconds(5f);
        if (isServer)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            NetworkClient.ShutdownAll();
            NetworkServer.Shutdown();
        }

        Destroy(networkManager);
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Acts on this client's local player only. It also hides the team picker, so the picker's
    /// buttons and the automatic assignments share this path.
    /// </summary>
    public void JoinTeam(string team)
    {
        blueOrRed.SetActive(false);

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject x in players)
        {
            if (x.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                x.GetComponent<Health>().SetTeamColor(team);
                if (team == "Blue")
                {
                    // The spawn is jittered by up to 1 unit on x and z, so a blue spawn at (10, 0,
                    // 4) lands somewhere in x 9..11 and z 3..5.
                    Vector3 spawn = blueSpawn.transform.position;
                    spawn.x += Random.Range(-1f, 1f);
                    spawn.z += Random.Range(-1f, 1f);
                    x.transform.position = spawn;
                    x.transform.rotation = blueSpawn.transform.rotation;
                    if (gamemode == "Cops And Robbers") x.GetComponent<Stats>().costume = "Officer";
                    if (gamemode != "Swarm") x.GetComponent<Stats>().color = "Blue";

                    // In Infected, Blue is the zombie side: green colour, lives set to -1 and a
                    // Spear Gun swapped in through server commands.
                    if (gamemode == "Infected")
                    {
                        Debug.Log("Infected");
                        x.GetComponent<Stats>().color = "Green";
                        x.GetComponent<Health>().lives = -1;
                        x.GetComponent<Stats>().UnDraw();
                        x.GetComponent<Stats>().CmdSetStartGun("Spear Gun");
                        x.GetComponent<Stats>().CmdEquipStartGun();
                        x.GetComponent<Stats>().Draw();
                    }

                    // The colour and costume chosen above only take effect once
                    // ForcedCustomization applies them.
                    x.GetComponent<Stats>().ForcedCustomization();
                }
                else
                {
                    Vector3 spawn = redSpawn.transform.position;
                    spawn.x += Random.Range(-1f, 1f);
                    spawn.z += Random.Range(-1f, 1f);
                    x.transform.position = spawn;
                    x.transform.rotation = redSpawn.transform.rotation;

                    // Cops And Robbers and Infected colour the red side orange rather than red.
                    if (gamemode == "Cops And Robbers" || gamemode == "Infected") x.GetComponent<Stats>().color = "Orange";
                    else x.GetComponent<Stats>().color = "Red";
                    x.GetComponent<Stats>().ForcedCustomization();
                }
                x.GetComponent<Stats>().spectate = false;
            }
        }
    }


    public void FakeWin()
    {
        // Reports a kill for whichever Player is found first. In Elimination that is worth 100
        // points and a kill toward scoreToWin.
        Objective("Kill", 1, GameObject.FindGameObjectWithTag("Player"));
    }

    /// <summary>
    /// Repeats itself every 5 seconds for the whole scene lifetime. Before the game starts it only
    /// reschedules.
    /// </summary>
    IEnumerator SurvivalTimer()
    {
        // Wait 5 seconds for the zombies to arrive.
        yield return new WaitForSeconds(5f);

        // Check if any survivors remain.
        bool survivorsRemain = false;
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (x.GetComponent<Health>().teamColor == "Red")
            {
                survivorsRemain = true;
                break;
            }
        }

        // Streak based win conditions, counted only while the game is in progress.
        if (!inProgress) StartCoroutine(SurvivalTimer());
        else if (survivorsRemain)
        {
            // Each surviving tick adds 5 to red, so with scoreToWin 60 the survivors win after 12
            // ticks, about a minute. No Red player left means the Blue zombies win.
            red += 5;
            if (red >= scoreToWin) RpcWin(gameObject, "Red");
            else StartCoroutine(SurvivalTimer());
        }
        else RpcWin(gameObject, "Blue");
    }

    public void StartGame()
    {
        // Cops And Robbers never starts from here. The button only flashes the not-enough-players
        // message for 2.5 seconds.
        if (gamemode == "Cops And Robbers")
        {
            StartCoroutine(NotEnough());
        }
        else
        {
            // Spawn AI Players
            if (teams)
            {
                // Every player not Red, Neutral included, counts toward blue. Each AI joins the
                // smaller side and a tie goes to Red: with 1 red, 1 blue and 3 AI, they go red,
                // blue, red.
                int red = 0, blue = 0;
                foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
                {
                    if (x.GetComponent<Health>().teamColor == "Red") red++;
                    else blue++;
                }
                for (int i = 0; i < aiCount; i++)
                {
                    GameObject x = Instantiate(aiPrefab, Vector3.zero, Quaternion.identity);
                    NetworkServer.Spawn(x);
                    x.GetComponent<AIPlayer>().id = i;

                    // In Infected all AI start as Red survivors alongside the humans.
                    if (gamemode == "Infected") RpcChangeTeams(x, "Red");
                    else if (red > blue)
                    {
                        RpcChangeTeams(x, "Blue");
                        blue++;
                    }
                    else
                    {
                        RpcChangeTeams(x, "Red");
                        red++;
                    }
                }

                // Swarm waves begin only after the AI players exist.
                if (gamemode == "Swarm") activeMap.transform.Find("MobSpawners").GetComponent<Swarm>().StartSwarm();
            }
            else
            {
                for (int i = 0; i < aiCount; i++)
                {
                    // Without teams, AI spawn at the neutral spawn, which is map child 0's third
                    // child. They are scattered up to 4 units on x and z, with y pinned to 0.
                    GameObject x = Instantiate(aiPrefab, activeMap.transform.GetChild(0).GetChild(2).position, Quaternion.identity);
                    NetworkServer.Spawn(x);
                    x.GetComponent<AIPlayer>().id = i;

                    Vector3 p = x.transform.position;
                    p.x += Random.Range(-4f, 4f);
                    p.y = 0;
                    p.z += Random.Range(-4f, 4f);
                    x.transform.position = p;
                }
            }


            // Setup Infected (Choose random player)
            if (gamemode == "Infected")
            {
                StartCoroutine(ChooseZombie());
            }



            // Setup KOTH
            if (gamemode == "King Of The Hill")
            {
                GameObject.FindGameObjectWithTag("KOTH").GetComponent<KOTH>().StartKOTH();
            }

            // The host's start panel is hidden before every client is told the game has begun.
            startGame.gameObject.SetActive(false);
            RpcStartGame();
        }

        if (isServer)
        {
            // These three modes start their repeating end checks here rather than at setup.
            if (gamemode == "Infected" || gamemode == "Dodgeball" || gamemode == "Swarm")
            {
                StartCoroutine(CheckForSurvivors());
            }
        }
    }

    // The bots just made take their gun, colour and lives in their Start, so the zombie is chosen
    // once they have started.
    IEnumerator ChooseZombie()
    {
        // One frame's wait. The pick is uniform over all Player objects, humans and AI alike.
        yield return null;
        GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
        int z = Random.Range(0, allPlayers.Length);
        RpcChangeTeams(allPlayers[z], "Blue");
    }

    [ClientRpc]
    void RpcChangeTeams(GameObject player, string newTeam)
    {
        // Real players
        if (player.GetComponent<NetworkIdentity>().isLocalPlayer)
        {
            JoinTeam(newTeam);
        }

        // AI PLAYERS
        else if (player.GetComponent<AIPlayer>() != null)
        {
            // An AI turned zombie gets the Blue team, green look, -1 lives and the Spear Gun,
            // matching JoinTeam's human zombie.
            if (gamemode == "Infected" && newTeam == "Blue")
            {
                player.GetComponent<Health>().teamColor = "Blue";
                player.GetComponent<AIPlayer>().Customize("Green", "None");
                player.GetComponent<Health>().lives = -1;
                player.GetComponent<AIPlayer>().SetGun("Spear Gun", -1);

            }
            else if (gamemode == "Infected" && newTeam == "Red")
            {
                player.GetComponent<Health>().teamColor = "Red";
                player.GetComponent<AIPlayer>().Customize("Orange", "None");
            }
            else if (gamemode == "Swarm")
            {
                player.GetComponent<Health>().teamColor = newTeam;
                player.GetComponent<AIPlayer>().Customize("Black", "None");
            }
            else
            {
                player.GetComponent<Health>().teamColor = newTeam;
                player.GetComponent<AIPlayer>().Customize(newTeam, "None");
            }

            if (newTeam == "Red")
            {
                // AI spawns come from the Respawn-tagged object: child 1 for Red and child 0
                // otherwise, jittered up to 1 unit on x and z.
                Vector3 spawn = GameObject.FindGameObjectWithTag("Respawn").transform.GetChild(1).position;
                spawn.x += Random.Range(-1f, 1f);
                spawn.z += Random.Range(-1f, 1f);
                player.transform.position = spawn;
            }
            else
            {
                Vector3 spawn = GameObject.FindGameObjectWithTag("Respawn").transform.GetChild(0).position;
                spawn.x += Random.Range(-1f, 1f);
                spawn.z += Random.Range(-1f, 1f);
                player.transform.position = spawn;
            }
        }
    }

    [ClientRpc]
    void RpcStartGame()
    {
        // Every client enables Combat on all human copies but Movement only on its own player. It
        // then heals every Player to full and calls NoCollision.
        inProgress = true;
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (x.GetComponent<Combat>() != null)
            {
                x.GetComponent<Combat>().enabled = true;

                if (x.GetComponent<NetworkIdentity>().isLocalPlayer)
                {
                    x.GetComponent<Movement>().enabled = true;
                }
            }

            x.GetComponent<Health>().health = x.GetComponent<Health>().maxHealth;
            x.GetComponent<Health>().NoCollision();
        }
    }

    IEnumerator NotEnough()
    {
        notEnoughPlayers.enabled = true;
        yield return new WaitForSeconds(2.5f);
        notEnoughPlayers.enabled = false;
    }

    /// <summary>
    /// Polls every 2 seconds and reschedules itself unconditionally, so after a win it keeps
    /// running but the inProgress guard stops further checks.
    /// </summary>
    IEnumerator CheckForSurvivors()
    {
        // Check every 2 seconds first
        yield return new WaitForSeconds(2f);

        if (inProgress)
        {
            // Infected
            if (gamemode == "Infected")
            {
                bool survivorsExist = false;
                foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
                {
                    if (x.GetComponent<Health>().teamColor == "Red")
                    {
                        survivorsExist = true;
                        // Each survivor sends "Survive". The Infected case has no branch for it,
                        // so the call only broadcasts the team scores, including the red count
                        // from SurvivalTimer.
                        Objective("Survive", 1, x);
                    }
                }

                if (survivorsExist)
                {
                    if (red >= scoreToWin)
                    {
                        RpcWin(gameObject, "Red");
                        RpcSetInProgress(false);
                    }
                }
                else
                {
                    RpcWin(gameObject, "Blue");
                    RpcSetInProgress(false);
                }
            }

            else if (gamemode == "Dodgeball")
            {
                if (inProgress)
                {
                    bool hasRed = false, hasBlue = false;
                    foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
                    {
                        bool enabled = false;
                        // A disabled AI, which has been eliminated, does not count, while humans
                        // count whatever their state. A last side standing wins, and an empty
                        // field goes to Blue.
                        if (x.GetComponent<AIPlayer>() != null && x.GetComponent<AIPlayer>().enabled) enabled = true;

                        if (x.GetComponent<AIPlayer>() == null || enabled)
                        {
                            if (x.GetComponent<Health>().teamColor == "Red") hasRed = true;
                            else hasBlue = true;
                        }
                    }

                    if (hasBlue && !hasRed)
                    {
                        RpcWin(gameObject, "Blue");
                        RpcSetInProgress(false);
                    }
                    else if (hasRed && !hasBlue)
                    {
                        RpcWin(gameObject, "Red");
                        RpcSetInProgress(false);
                    }
                    else if (!hasRed && !hasBlue)
                    {
                        RpcWin(gameObject, "Blue");
                        RpcSetInProgress(false);
                    }
                }

            }

            else if (gamemode == "Swarm")
            {
                if (inProgress)
                {
                    bool team = false;
                    if (GameObject.FindGameObjectsWithTag("Player").Length > 0)
                    {
                        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
                        {
                            // Swarm ends only when no Player has health above zero.
                            if (x.GetComponent<Health>().health > 0)
                            {
                                team = true;
                                break;
                            }
                        }
                    }

                    if (!team)
                    {
                        RpcSetInProgress(false);
                        RpcWin(gameObject, "Blue");
                    }
                }
            }


            // KOTH || CTF || Elimination
            else
            {
                if (inProgress)
                {
                    int numPlayers = 0;
                    GameObject player = null;
                    bool hasRed = false, hasBlue = false;
                    foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
                    {
                        numPlayers++;
                        player = x;
                        // Any colour other than Red, Neutral included, counts as blue.
                        if (x.GetComponent<Health>().teamColor == "Red") hasRed = true;
                        else hasBlue = true;
                    }

                    if (teams)
                    {
                        if (hasRed && !hasBlue) RpcWin(player, "Red");
                        else if (!hasRed && hasBlue) RpcWin(player, "Blue");
                    }
                    else
                    {
                        // In free-for-all, one player left wins. With none left, player is still
                        // null and Win reports no name.
                        if (numPlayers == 1) Win(player);
                        else if (numPlayers == 0) Win(player);
                    }
                }
            }
        }

        StartCoroutine(CheckForSurvivors());
    }

    /// <summary>
    /// Saves a connection for Resurrect. Any colour other than "Red" goes into the blue list.
    /// </summary>
    public void SaveConnection(NetworkConnection conn, string teamColor)
    {
        if (teamColor == "Red") redTeam.Add(conn);
        else blueTeam.Add(conn);
    }

    [Server]
    public void Resurrect(string teamColor)
    {
        // Respawn AI
        foreach (GameObject ai in GameObject.FindGameObjectsWithTag("Player"))
        {
            // Disabled AI on the given team are re-enabled and force-respawned.
            if (ai.GetComponent<AIPlayer>() != null && !ai.GetComponent<AIPlayer>().enabled && ai.GetComponent<Health>().teamColor == teamColor)
            {
                ai.GetComponent<AIPlayer>().enabled = true;
                ai.GetComponent<Health>().ForceRespawn();
            }
        }

        // Respawn the team's players
        if (teamColor == "Red")
        {
            if (redTeam.Count > 0)
            {
                foreach (NetworkConnection conn in redTeam)
                {
                    // Each saved connection gets a fresh player prefab at (100, 0, 100), becomes
                    // that connection's player and is then network-spawned. The list is cleared so
                    // nobody is resurrected twice.
                    GameObject player = Instantiate(playerPrefab, new Vector3(100, 0, 100), Quaternion.identity);
                    NetworkServer.ReplacePlayerForConnection(conn, player, 0);
                    player.GetComponent<Combat>().enabled = true;
                    player.GetComponent<Health>().Resurrected("Red");
                    NetworkServer.Spawn(player);
                }
                redTeam.Clear();
            }
        }
        else
        {
            if (blueTeam.Count > 0)
            {
                foreach (NetworkConnection conn in blueTeam)
                {
                    GameObject player = Instantiate(playerPrefab, new Vector3(100, 0, 100), Quaternion.identity);
                    NetworkServer.ReplacePlayerForConnection(conn, player, 0);
                    player.GetComponent<Combat>().enabled = true;
                    player.GetComponent<Health>().Resurrected("Blue");
                    NetworkServer.Spawn(player);
                }
                blueTeam.Clear();
            }

            // In the case of Swarm, respawn wingmen
            if (gamemode == "Swarm")
            {
                if (redTeam.Count > 0)
                {
                    foreach (NetworkConnection conn in redTeam)
                    {
                        foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
                        {
                            if (player.GetComponent<NetworkIdentity>().connectionToClient == conn)
                                ActivateWingman(player);
                        }
                    }
                }
                redTeam.Clear();
            }

        }
    }

    /// <summary>
    /// The server calls this so a newly joined client sees the current state of every gun, power-up
    /// and flag.
    /// </summary>
    void RedrawItems()
    {
        Debug.Log("Redrawing Items");
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Gun"))
        {
            x.GetComponent<Gun>().Redraw();
        }
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("PowerUp"))
        {
            x.GetComponent<PowerUp>().Redraw();
        }
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Flag"))
        {
            x.GetComponent<Flag>().Redraw();
        }
    }

    /// <summary>
    /// Each new wave during a game revives the Blue side and pushes the wave number to clients.
    /// </summary>
    public void UpdateWave(int wave)
    {
        if (inProgress)
        {
            Resurrect("Blue");
            RpcUpdateWave(wave);
        }
    }

    [ClientRpc]
    void RpcUpdateWave(int wave)
    {
        teamScoreText.text = "Wave : " + wave;
        // points stores the wave so BackToMenu can report waves survived. Objects tagged "Part"
        // are destroyed on every client.
        points = wave;

        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Part"))
        {
            Destroy(x);
        }
    }

    [ClientRpc]
    void RpcEndSwarm()
    {
        StartCoroutine(EndSwarm());
    }

    IEnumerator EndSwarm()
    {
        // The message reuses whatever scoreText shows. The teardown below matches BackToMenu.
        playerWins.text = "Survived to " + scoreText.text + "!";
        playerWins.enabled = true;
        activeMap.transform.Find("Win Camera").gameObject.SetActive(true);

        yield return new WaitForSeconds(5f);
        if (isServer)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            NetworkClient.ShutdownAll();
            NetworkServer.Shutdown();
        }

        Destroy(networkManager);
        SceneManager.LoadScene(0);
    }

    public void ToggleMenu()
    {
        // The click sound is loaded from Resources on each press. Opening or closing the menu also
        // closes the settings and both confirm panels.
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
        GetComponent<AudioSource>().Play();

        menu.SetActive(!menu.activeSelf);
        settings.SetActive(false);
        menuConfirm.SetActive(false);
        quitConfirm.SetActive(false);
    }

    public void ToggleSettings()
    {
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
        GetComponent<AudioSource>().Play();

        settings.SetActive(!settings.activeSelf);
    }

    public void ReturnToMenu()
    {
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
        GetComponent<AudioSource>().Play();

        menuConfirm.SetActive(!menuConfirm.activeSelf);
    }

    public void ConfirmedToMenu()
    {
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Boop") as AudioClip;
        GetComponent<AudioSource>().Play();

        StartCoroutine(ToMenu());
    }

    IEnumerator ToMenu()
    {
        // The host waits a second before leaving, while a client shuts its network down first.
        // Both then reload scene 0.
        if (isServer)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            NetworkClient.ShutdownAll();
            NetworkServer.Shutdown();
        }

        Destroy(networkManager);
        SceneManager.LoadScene(0);
    }

    public void QuitGame()
    {
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Doot") as AudioClip;
        GetComponent<AudioSource>().Play();

        quitConfirm.SetActive(!quitConfirm.activeSelf);
    }

    public void ConfirmedQuit()
    {
        GetComponent<AudioSource>().clip = Resources.Load("Sounds/Misc/Boop") as AudioClip;
        GetComponent<AudioSource>().Play();
        Application.Quit();
    }

    public void ChangedEffectsVolume()
    {
        // The effects volume is saved, then applied to every AudioSource on Player and Enemy
        // objects.
        PlayerPrefs.SetFloat("EffectsVol", effectsVolSlider.value);

        if (GameObject.FindGameObjectsWithTag("Player").Length > 0)
        {
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                if (player.GetComponent<AudioSource>() != null)
                {
                    foreach (AudioSource source in player.GetComponents<AudioSource>())
                    {
                        source.volume = PlayerPrefs.GetFloat("EffectsVol");
                    }
                }
            }
        }

        if (GameObject.FindGameObjectsWithTag("Enemy").Length > 0)
        {
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Enemy"))
            {
                if (player.GetComponent<AudioSource>() != null)
                {
                    foreach (AudioSource source in player.GetComponents<AudioSource>())
                    {
                        source.volume = PlayerPrefs.GetFloat("EffectsVol");
                    }
                }
            }
        }
    }

    public void ChangedMusicVolume()
    {
        // Music volume is only saved here. RpcSetupGame reads it into the map's AudioSource on the
        // next join.
        PlayerPrefs.SetFloat("MusicVol", musicVolSlider.value);
    }

    [ClientRpc]
    void RpcSetInProgress(bool set)
    {
        inProgress = set;
    }

    /// <summary>
    /// A client asks the server for its inProgress flag, and the server rebroadcasts it to all
    /// clients.
    /// </summary>
    [Command]
    void CmdGetInProgress()
    {
        RpcSetInProgress(inProgress);
    }

    public void HireWingman()
    {
        bool wingmanOkay = false;

        // With the permanent unlock a wingman is free. Otherwise it costs 10 lenses, and below 10
        // nothing happens.
        if (PlayerPrefs.GetInt("Wingman") == 1)
        {
            wingmanOkay = true;
        }
        else if (PlayerPrefs.GetInt("Lenses") >= 10)
        {
            PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") - 10);
            lensText.text = "" + PlayerPrefs.GetInt("Lenses");
            wingmanOkay = true;
        }
        else
        {
            wingmanOkay = false;
        }

        if (wingmanOkay)
        {
            GameObject player = null;
            foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
            {
                if (x.GetComponent<NetworkIdentity>().isLocalPlayer)
                {
                    player = x;
                    break;
                }
            }

            wingmanName.gameObject.SetActive(true);
            hire.SetActive(false);
            // The server is asked through the local player's Stats to spawn the wingman.
            player.GetComponent<Stats>().CmdActivateWingman();
        }
    }

    [Server]
    public void ActivateWingman(GameObject player)
    {
        // The new AI is tied to the player and its connection and uses the Wingman strategy.
        // RpcChangeTeams puts it on Blue, and Swarm dresses it black.
        GameObject x = Instantiate(aiPrefab, Vector3.zero, Quaternion.identity);
        NetworkServer.Spawn(x);
        x.GetComponent<AIPlayer>().wingManCon = player.GetComponent<NetworkIdentity>().connectionToClient;
        x.GetComponent<AIPlayer>().wingMan = player;
        x.GetComponent<AIPlayer>().primaryStrategy = "Wingman";
        x.GetComponent<AIPlayer>().strategy = "Wingman";
        x.GetComponent<AIPlayer>().color = "Black";
        x.GetComponent<AIPlayer>().costume = "Swat";


        // A name stored on the player's Combat is reused, so renamed wingmen keep their name on
        // later spawns.
        if (!string.IsNullOrEmpty(player.GetComponent<Combat>().wingmanName))
            x.GetComponent<AIPlayer>().nameTag.text = player.GetComponent<Combat>().wingmanName;
        else
            x.GetComponent<AIPlayer>().nameTag.text = "Wingman";

        RpcChangeTeams(x, "Blue");
    }

    public void PermanentWingman()
    {
        // The permanent unlock costs 2250 lenses and can be bought once, while the Wingman pref is
        // still 0.
        if (PlayerPrefs.GetInt("Wingman") == 0 && PlayerPrefs.GetInt("Lenses") >= 2250)
        {
            PlayerPrefs.SetInt("Lenses", PlayerPrefs.GetInt("Lenses") - 2250);
            lensText.text = "" + PlayerPrefs.GetInt("Lenses");
            PlayerPrefs.SetInt("Wingman", 1);
            hireLens.enabled = false;
            hireText.text = "Active your wingman!";
            lenses.SetActive(false);
            permanentUnlock.SetActive(false);
        }
    }

    public void ChangeWingmanName()
    {
        // The new name goes to the server through this client's own player.
        foreach (GameObject x in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (x.GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                x.GetComponent<Stats>().CmdChangeWingmanName(wingmanName.text);
            }
        }
    }

    [Server]
    public void SetWingmanName(GameObject player, string newName)
    {
        // Every AI whose wingMan is this player is renamed on the server and on all clients, and
        // the name is stored on the player's Combat.
        foreach (GameObject ai in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (ai.GetComponent<AIPlayer>()!=null && ai.GetComponent<AIPlayer>().wingMan == player)
            {
                ai.GetComponent<AIPlayer>().nameTag.text = newName;
                player.GetComponent<Combat>().wingmanName = newName;
                RpcChangeWingmanName(ai, newName);
            }
        }
    }

    [ClientRpc]
    void RpcChangeWingmanName(GameObject ai, string newName)
    {
        ai.GetComponent<AIPlayer>().nameTag.text = newName;
    }

    /// <summary>
    /// The host's replay button makes every client reload scene 1.
    /// </summary>
    public void Replay()
    {
        RpcReplay();
    }

    [ClientRpc]
    void RpcReplay()
    {
        Destroy(networkManager);
        SceneManager.LoadScene(1);
    }
}
