/*
 * Runs a brick-breaking game in which the player draws a bar by touch to return a ball. Menus,
 * stage building, scoring, lives, power-up boxes and save files all live in this one
 * MonoBehaviour. Update picks one mode per frame from flags (lvUp, then choiLai, then gameOver,
 * then inGame) and starts coroutines that rebuild or reset a stage. OnGUI draws whichever screen a
 * second set of flags selects. The public methods xoaGach and vcVsDeath handle a broken brick and
 * a lost ball by raising those flags. Stage objects are parented under Abc[0] so xoaAll can clear
 * them, and progress is kept as XML files under Application.persistentDataPath through SaveLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Resources;

public class GameManager : MonoBehaviour
{
    public GameObject DeathPartical;
    public AudioClip[] aud;

    /// <summary>
    /// The first and second AudioSource on this GameObject, fetched in Start. PlayMusic plays clips
    /// on sound, and anDrtBox plays the pickup clip on sound2.
    /// </summary>
    AudioSource sound, sound2;
    private bool confirmNew;
    /// <summary>
    /// Zero-based stage index. The HUD shows stage + 1, taoAtkGachLv builds layouts for 0 to 34,
    /// and resetStage wraps any value above 34 back to 0.
    /// </summary>
    public int stage;
    public List<GameObject> Floor;
    public List<GameObject> Players;
    public List<GameObject> BallO;
    /// <summary>
    /// balls[0] is the only ball this class moves, launches and saves. xoaAll replaces the list, so
    /// the next CreateBreakBall or loadBong call decides which ball becomes balls[0].
    /// </summary>
    public List<BallControl> balls;

    public UserPlayer user;
    public float floorWidth;
    public float floorHeight;

    /// <summary>
    /// Both scores grow by the same amount in xoaGach. enemyScore is set back to zero by toDefault,
    /// resetStage and brickResult, while userScore is only cleared in chayMenu.
    /// </summary>
    public int userScore;
    public int enemyScore;

    /// <summary>
    /// Multiplies the z part of each launch direction. It is 1 when a stage is built or loaded and
    /// -1 after vcVsDeath, so the serve after a lost ball leaves in the opposite z direction.
    /// </summary>
    int serveSign;
    /// <summary>
    /// Set by vcVsDeath. While play is not paused, Update starts choBuaLai, which clears it before
    /// its first wait, so each lost ball gets one respawn sequence.
    /// </summary>
    bool cho;
    bool findLv;
    public int vcCount, life;

    public Sprite[] sprites, gColor;
    public List<GameObject> Abc;

    public GUISkin skin;
    private List<GameObject> Boxes;

    private List<GameObject> Menus;

    public List<gach> brickList;
    /// <summary>
    /// Five slots. [0] to [2] hold the top three scores in falling order. [3] is the stage-select
    /// unlock count, where stage index i is offered only when highScore[3] &gt; i, and -1 means
    /// none. [4] is 1 while a paused game is saved and 0 otherwise.
    /// </summary>
    public int[] highScore;
    /// <summary>
    /// Colour code (0 to 6) of the bricks that must be cleared to finish the stage. It also selects
    /// the HUD texture "a/" + (mission + 1), so colour 0 loads "a/1".
    /// </summary>
    public int mission;

    bool inGame, ready, pauseMenu, showHs, optn, showCredits, showHelp;
    public bool pause;
    public bool music, mainMenu;
    bool awakeGame;
    int buocChon;
    public bool coLoad;

    public bool lvUp;
    /// <summary>
    /// Combo counter for mission bricks. It starts at -1 and is raised before scoring, so
    /// consecutive mission bricks score 20, 21, 22 and so on. Any other colour sets it back to -1.
    /// </summary>
    public int diemThem;
    public Vector3[] gocKho;
    /// <summary>
    /// Spawn positions of the four pooled boxes. CreateFloor fills them and CreateBox reads them,
    /// so CreateFloor must run first.
    /// </summary>
    Vector3[] boxPos, canPos;
    /// <summary>
    /// Effect id applied by the next pickup. ramNho sets it to -1, which receiveEffect ignores and
    /// returnName shows as a blank label.
    /// </summary>
    int boxID;
    int diemQuaLv;
    bool cHOn;
    public bool choiLai, gameOver, showScore;
    /// <summary>
    /// lanDau is true from ramNho until the first pickup, which then plays no sound and keeps boxID
    /// at -1. waitEs lets Escape or F1 leave the game-over screen.
    /// </summary>
    bool hienThuong, waitEs, lanDau;
    /// <summary>
    /// Four label slots for pickup names. showNaEff[i] marks a slot in use, nameEff[i] holds its
    /// text and rec13[i] its screen rectangle.
    /// </summary>
    bool[] showNaEff;
    string[] nameEff;

    /// <summary>
    /// nutDv is the on-screen width in pixels of one world unit along x. mocOX and mocOY are the
    /// anchor that the menu rectangles are offset from. setRect sets all three once, from Start.
    /// </summary>
    float mocOX, mocOY, nutDv;
    Rect rec1, rec3, rec4, rec5, rec10, rec21;
    public Rect rec2;
    /// <summary>
    /// World points where the current touch began (b1) and ended (b2).
    /// </summary>
    Vector3 b1, b2;
    Rect[] rec13;
    Rect rec14, rec15, rec16, rec17, rec18, rec19, rec20, rec22, rec23; bool phone;
    /// <summary>
    /// Mission colour texture drawn in the HUD. It is reloaded each time a stage is built or
    /// loaded.
    /// </summary>
    Texture2D mB;
    public static GameManager instance;
    /// <summary>
    /// Preview bar spawned in Awake from Abc[12]. nhapM is its sprite, and its alpha is 0 when
    /// hidden and 150 while a bar is being drawn.
    /// </summary>
    SpriteRenderer nhapM;
    Transform nhapO;
    /// <summary>
    /// Whether the touch area rec21 is outlined during play. It is toggled from the options and
    /// pause menus and read back from a1.Xml in Start.
    /// </summary>
    public bool hienBang;

    private void Awake()
    {
        music = false;
        instance = this;
        awakeGame = true;
        // The preview bar rests at z -14.5, the same z line where CreateUser places the player bar
        // (-(20 / 2 + 4.5)). It starts fully transparent.
        nhapO = Instantiate(Abc[12], new Vector3(0.0f, 0.5f, -14.5f), Quaternion.identity).transform;
        nhapM = nhapO.GetChild(0).GetComponent<SpriteRenderer>();
        nhapM.color = new Color32(255, 255, 255, 0);
        Screen.orientation = ScreenOrientation.Portrait;
    }
    // Use this for initialization
    void Start()
    {
        // Needs at least two AudioSource components on this GameObject, or the index 1 lookup
        // throws.
        sound = GetComponents<AudioSource>()[0];
        sound2 = GetComponents<AudioSource>()[1];
        Application.targetFrameRate = 60;
        vcCount = 0;
        life = 3;
        diemThem = -1;
        stage = 0;
        setRect();
        showNaEff = new bool[4];
        nameEff = new string[] { " ", " ", " ", " " };
        Menus = new List<GameObject>();
        brickList = new List<gach>();
        Boxes = new List<GameObject>();
        // Defaults for a first run: no scores, no stage unlocked ([3] = -1) and no saved game ([4]
        // = 0).
        highScore = new int[] { 0, 0, 0, -1, 0 };
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + "hs.Xml"))
        {
            hsXml tem = SaveLoad.loadHS(Application.persistentDataPath + "/" + "hs.Xml");
            highScore[0] = tem.hs1;
            highScore[1] = tem.hs2;
            highScore[2] = tem.hs3;
            highScore[3] = tem.lv;
            highScore[4] = tem.ld;
        }
        else
        {
            highScore[0] = 0;
            highScore[1] = 0;
            highScore[2] = 0;
            highScore[3] = -1;
            highScore[4] = 0;
        }
        // a1.Xml is written on pause and on the pause-menu Exit. Here only the sound and board
        // settings are taken from it, and both default to on when it is absent.
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + "a1.Xml"))
        {
            GMXml tm = SaveLoad.loadGM(Application.persistentDataPath + "/" + "a1.Xml");
            music = tm.ms;
            hienBang = tm.bang;
        }
        else
        {
            music = true;
            hienBang = true;
        }
        // Awake sets awakeGame, and chayMenu clears it, so the main menu is built once at startup.
        if (awakeGame)
        {
            StartCoroutine(chayMenu());

        }
        stage = 0;
        // Touch control is only read while phone is true, and it is set true here at startup.
        phone = true;

    }

    // Update is called once per frame
    void Update()
    {
        
        // The flags are tested in a fixed order, and only one branch runs per frame. A level-up
        // outranks a replay, which outranks game over and normal play.
        if (lvUp)
        {
            StartCoroutine(nextAtkStage());
        }
        else
        {
            if (choiLai)
            {
                StartCoroutine(choiLaiStage());
            }
            else
            {
                if (gameOver)
                {
                    // Game over clears the saved-game flag and writes it, so Play no longer offers Load.
                    nhapM.color = new Color32(255, 255, 255, 0);
                    inGame = false;
                    Abc[11].SetActive(false);
                    stage = 0;
                    highScore[4] = 0;
                    saveDc();
                    // brickResult clears gameOver before its first wait, so this branch runs for a
                    // single frame per game over.
                    StartCoroutine(brickResult());


                }
                else if (inGame)
                {
                    // The first press pauses the game and writes all five save files. Setting
                    // highScore[4] to 1 before saveDc marks a saved game, which the Play button
                    // tests before it offers Load.
                    if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1))
                    {
                        if (!pauseMenu && !pause)
                        {
                            pauseMenu = !pauseMenu; pause = !pause;
                            highScore[4] = 1;
                            saveDc();
                            saveGM("a1.Xml");
                            saveBong("a2.Xml");
                            savePlayer("a3.Xml");
                            saveBricks("a4.Xml");
                        }
                        else if (pauseMenu)
                        {
                            pauseMenu = !pauseMenu;
                            StartCoroutine(endPause());
                        }
                    }

                    if (!pause)
                    {
                        if (phone)
                        {
                            userPlayerControlPhone();
                        }
                        if (cho)
                        {
                            StartCoroutine(choBuaLai());
                        }
                    }
                }
                else { if (waitEs) { if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1)) { toMainMenu(); } } }
            }
        }
    }
    /// <summary>
    /// Destroys every menu object and starts a fresh list. Destroy takes effect at the end of the
    /// frame, so the objects are still visible during the current frame.
    /// </summary>
    void datMenuOb()
    {
        for (int i = 0; i < Menus.Count; i++)
        {
            Destroy(Menus[i]);
        }
        Menus = new List<GameObject>();
    }
    IEnumerator endPause()
    {
        yield return new WaitForSeconds(.5f);
        pause = false;
    }
    /// <summary>
    /// Builds the main menu backdrop: an Abc[8] board and four Abc[2] pieces, all held under
    /// Menus[0], so one Destroy of Menus[0] removes the whole menu.
    /// </summary>
    IEnumerator chayMenu()
    {
        GameObject tem2 = Instantiate(Abc[8], new Vector3(0f, 0f, 12), Quaternion.Euler(new Vector3(90f, 0, 0)));
        userScore = 0;
        awakeGame = false;
        datMenuOb();
        GameObject tem = Instantiate(Abc[2], new Vector3(7, 0, 1), Quaternion.Euler(new Vector3(90f, 0, 0)));
        Menus.Add(tem);
        for (int i = 0; i < 3; i++)
        {
            // The three extra pieces go below the first at z -2.5, -6 and -9.5. They are children
            // of Menus[0], so they move with it.
            tem = Instantiate(Abc[2], new Vector3(7, 0, -2.5f - i * 3.5f), Quaternion.Euler(new Vector3(90f, 0, 0)));
            tem.transform.parent = Menus[0].transform;
        }
        // Fourteen steps of 0.5 move Menus[0] and its children 7 units left, so the first piece
        // lands at x 7 - 7 = 0.
        for (int k = 0; k < 14; k++)
        {
            Menus[0].transform.position -= new Vector3(0.5f, 0f, 0f);
        }
        // The board is attached only after the shift, so it keeps its own world position of (0, 0,
        // 12).
        tem2.transform.parent = Menus[0].transform;
        yield return new WaitForSeconds(.01f);
        mainMenu = true;
    }

    void OnGUI()
    {
        // The four pickup labels are drawn before the mode chain, so they appear over any screen.
        if (showNaEff[0])
        {
            GUI.Box(rec13[0], nameEff[0], skin.GetStyle("b"));
        }
        if (showNaEff[1])
        {
            GUI.Box(rec13[1], nameEff[1], skin.GetStyle("b"));
        }
        if (showNaEff[2])
        {
            GUI.Box(rec13[2], nameEff[2], skin.GetStyle("b"));
        }
        if (showNaEff[3])
        {
            GUI.Box(rec13[3], nameEff[3], skin.GetStyle("b"));
        }
        if (inGame)
        {
            if (phone && hienBang)
            {
                GUI.Box(rec21, "", skin.GetStyle("d"));
            }
            // The score HUD is hidden while the level-up banner shows.
            if (!hienThuong)
                diemDap();
        }

        // else-if chain: exactly one screen is drawn per OnGUI pass, and the main menu takes
        // precedence over every other mode.
        if (mainMenu)
        {
            if (GUI.Button(rec10, "Play", skin.GetStyle("c")))
            {
                mainMenu = false;

                // The mere presence of a1.Xml is not enough, because pause-menu Exit also writes
                // it. The Load option is withdrawn again when highScore[4] is 0, for example after
                // a game over.
                if (System.IO.File.Exists(Application.persistentDataPath + "/" + "a1.Xml"))
                {
                    coLoad = true;
                }
                if (System.IO.File.Exists(Application.persistentDataPath + "/" + "hs.Xml"))
                {
                    // loadDc refreshes slots 0 to 3 only. Slot 4, which is tested next, keeps the
                    // value held in memory.
                    loadDc();
                    if (highScore[4] == 0)
                    {
                        coLoad = false;
                    }
                }
                cHOn = true;
                // Destroying Menus[0] also removes its children, including the backdrop board.
                Destroy(Menus[0].gameObject);
            }
            if (GUI.Button(rec14, "High Score", skin.GetStyle("c")))
            {
                mainMenu = false;
                showHs = true;
                Destroy(Menus[0].gameObject);
            }
            if (GUI.Button(rec18, "Option", skin.GetStyle("c")))
            {
                mainMenu = false;
                optn = true;
                Destroy(Menus[0].gameObject);
            }
            if (GUI.Button(rec19, "SPP", skin.GetStyle("c")))
            {
                mainMenu = false;
                showCredits = true;
                Abc[13].SetActive(true);
                Destroy(Menus[0]);
            }
            // Application.Quit is ignored inside the Unity editor, so there the menu backdrop is
            // still destroyed while the buttons stay.
            if (GUI.Button(rec20, "Exit", skin.GetStyle("c")))
            {
                Application.Quit();
                Destroy(Menus[0]);
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
        else if (showScore)
        {
            comScore();
        }
        else if (hienThuong)
        {
            // The bonus shown is 10 points per brick left, the same amount nextAtkStage adds after
            // the banner. With 12 bricks left it reads "Bonus: 120".
            GUI.Box(new Rect(mocOX - nutDv * 8, mocOY - nutDv * 2, nutDv * 16, nutDv * 8), "Level Up", skin.GetStyle("l"));
            GUI.Box(new Rect(mocOX - nutDv * 7, mocOY + nutDv * 8, nutDv * 14, nutDv * 2), "<color=#ffffff> Bonus: " + (brickList.Count * 10) + "</color>", skin.GetStyle("i"));
        }
        else if (pause && pauseMenu)
        {

            // Continue clears pause at once, unlike the Escape path, which holds it for another
            // half second.
            if (GUI.Button(rec3, "Continue", skin.GetStyle("c")))
            {
                pause = false;
                pauseMenu = false;
            }
            if (GUI.Button(rec4, music ? "Sound: ON" : "Sound: OFF", skin.GetStyle("c")))
            {
                music = !music;
            }
            if (GUI.Button(rec5, hienBang ? "Board: ON" : "Board: OFF", skin.GetStyle("c")))
            {
                hienBang = !hienBang;
            }
            if (GUI.Button(rec1, "Exit", skin.GetStyle("c")))
            {
                pause = false;
                pauseMenu = false;
                inGame = false;
                Abc[11].SetActive(false);
                // Rewrites a1.Xml, the file Start reads music and hienBang from. toMainMenu then
                // ranks the score and rebuilds the menu. highScore[4] keeps the value 1 set when
                // the game was paused.
                saveGM("a1.Xml");
                toDefault();
                toMainMenu();

            }
        }
        else if (confirmNew)
        {
            // Confirm starts a fresh run at stage 0 with three lives. Back returns to the Load
            // list with coLoad set again.
            if (GUI.Button(rec3, "Confirm?", skin.GetStyle("c")))
            {
                stage = 0;
                life = 3;
                confirmNew = false; cHOn = false;
                StartCoroutine(taoAtkGach());
            }
            if (GUI.Button(rec4, "Back", skin.GetStyle("c")))
            {
                confirmNew = false;
                cHOn = true;
                coLoad = true;
            }
        }
        else if (findLv)
        {
            chonStg();
        }
        else if (cHOn)
        {

            if (coLoad)
            {
                // Load order matters. loadGM restores stage and mission first, and loadBong adds
                // balls[0]. loadAtkGach then runs up to its first wait, so CreateFloor sets
                // floorHeight to 20 before loadPlayer places the bar at z -14.5.
                if (GUI.Button(rec3, "Load", skin.GetStyle("c")))
                {
                    cHOn = false;
                    loadGM("a1.Xml");
                    loadBong("a2.Xml");
                    StartCoroutine(loadAtkGach());
                    loadPlayer("a3.Xml");
                    loadBricks("a4.Xml");
                }
                if (GUI.Button(rec4, "New Game", skin.GetStyle("c")))
                {
                    confirmNew = true;
                    cHOn = false;
                }
                // Playing a chosen stage starts with two lives instead of three. chonStg later
                // starts taoAtkGach, which does not change life.
                if (GUI.Button(rec5, "Stage", skin.GetStyle("c")))
                {
                    cHOn = false;
                    imgChnStg();
                    findLv = true;
                    life = 2;
                }
                if (GUI.Button(rec1, "Back", skin.GetStyle("c")))
                {
                    cHOn = false;
                    StartCoroutine(chayMenu());
                }
            }
            else
            {
                // With no saved game the Load option is missing, so the remaining buttons move up
                // one slot.
                if (GUI.Button(rec3, "New Game", skin.GetStyle("c")))
                {
                    stage = 0;
                    life = 3;
                    cHOn = false;
                    StartCoroutine(taoAtkGach());
                }
                if (GUI.Button(rec4, "Stage", skin.GetStyle("c")))
                {
                    cHOn = false;
                    imgChnStg();
                    findLv = true; life = 2;
                }
                if (GUI.Button(rec5, "Back", skin.GetStyle("c")))
                {
                    cHOn = false;
                    StartCoroutine(chayMenu());
                }
            }
        }
        else if (showHelp)
        {
            hepInfo();
            // Escape or F1 hides the help object Abc[9] and returns to the options screen, not the
            // main menu.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1)) { showHelp = false; Abc[9].SetActive(showHelp); optn = true; }
        }
        else if (showCredits)
        {
            GUI.Box(new Rect(Screen.width / 2 - (nutDv * 7), Screen.height - (nutDv * 21), nutDv * 14, nutDv * 2), "Steel Ping Pong", skin.GetStyle("n"));
            // Leaving the credits hides Abc[13] and rebuilds the main menu.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1)) { showCredits = false; Abc[13].SetActive(false); StartCoroutine(chayMenu()); }
        }
        else if (optn)
        {
            if (GUI.Button(rec3, music ? "Sound: ON" : "Sound: OFF", skin.GetStyle("c")))
            {
                music = !music;
            }
            if (GUI.Button(rec4, hienBang ? "Board: ON" : "Board: OFF", skin.GetStyle("c")))
            {
                hienBang = !hienBang;
            }
            if (GUI.Button(rec5, "Help", skin.GetStyle("c")))
            {
                optn = false; showHelp = true;
                Abc[9].SetActive(showHelp);
            }
            if (GUI.Button(rec1, "Back", skin.GetStyle("c")))
            {
                optn = false;
                StartCoroutine(chayMenu());
            }
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1)) { optn = false; StartCoroutine(chayMenu()); }
        }
        else if (showHs)
        {
            GUI.Box(rec3, highScore[0].ToString(), skin.GetStyle("c"));
            GUI.Box(rec4, highScore[1].ToString(), skin.GetStyle("c"));
            GUI.Box(rec5, highScore[2].ToString(), skin.GetStyle("c"));

            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1)) { showHs = false; StartCoroutine(chayMenu()); }
        }
        else if (ready)
        {

            // Sansang clears ready before its first wait, so the button disappears after one
            // press.
            if (GUI.Button(rec3, "Ready?", skin.GetStyle("c")))
            {
                StartCoroutine(Sansang());
                
            }
        }
    }

    /// <summary>
    /// Starts play two seconds after "Ready?" is pressed. The ball's launch speed is 8, and serveSign
    /// sets the sign of its z direction.
    /// </summary>
    IEnumerator Sansang()
    {
        ready = false;
        PlayMusic(5);
        yield return new WaitForSeconds(2F);
        Abc[11].SetActive(true);
        inGame = true;
        balls[0].vanToc = 8;
        // Mathf.Tan(Mathf.PI / 2) has a very large magnitude, so the x part of 1 is negligible and
        // the ball leaves almost straight along z.
        balls[0].direct = new Vector3(1f, 0f, -Mathf.Tan(Mathf.PI / 2) * serveSign);
    }

    void hepInfo()
    {
        GUI.Box(new Rect(Screen.width / 2 - (nutDv * 8), Screen.height - (nutDv * 23), nutDv * 16, nutDv * 20), "Instruction: Draw a bar to hit\nthe ball. Your mission is to\ndestroy all assigned bricks\nYou will lose if any other color is\nout of bricks before assigned color.\nNote: Do not draw through the ball\nand let the ball collides 2 side of the bar.\n\nPlease give me reviews for\nimprovements.\nThanks", skin.GetStyle("m"));
    }

    /// <summary>
    /// Lays out 35 stage tiles in 5 columns of 7, and tile index k + i * 7 is the stage index.
    /// Unlocked tiles get the colour sprite gColor[k], so gColor needs at least 7 entries. For
    /// example, i = 0 and k = 0 sit at (-7, 0, 9.6).
    /// </summary>
    void imgChnStg()
    {
        for (int i = 0; i < 5; i++)
        {
            for (int k = 0; k < 7; k++)
            {
                if (highScore[3] > k + (i * 7))
                {
                    GameObject tem = Instantiate(Abc[6], new Vector3((i - 2) * 3.5f, 0f, (3 - k) * 3.2f), Quaternion.identity);
                    tem.transform.localScale = new Vector3(2.8f, 0f, 2.8f);
                    tem.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = gColor[k];
                    // Tiles sit under Abc[0], so the xoaAll call made when a stage starts or the
                    // screen is left removes them.
                    tem.transform.parent = Abc[0].transform;
                }
                else
                {
                    GameObject tem = Instantiate(Abc[6], new Vector3((i - 2) * 3.5f, 0f, (3 - k) * 3.2f), Quaternion.identity);
                    tem.transform.localScale = new Vector3(2.8f, 0f, 2.8f);
                    tem.transform.parent = Abc[0].transform;
                }
            }
        }
    }
    void chonStg()
    {
        for (int i = 0; i < 5; i++)
        {
            for (int k = 0; k < 7; k++)
            {
                if (highScore[3] > k + (i * 7))
                {
                    // Buttons are drawn only over unlocked tiles, placed to match imgChnStg's grid
                    // in screen units. They are labelled from 1, so i = 1 and k = 2 is stage index
                    // 9, shown as "10".
                    if (GUI.Button(new Rect(mocOX + (nutDv * 3.5f) * (i - 2.4f), mocOY + (nutDv * 3.2f) * (k - 0.59f), nutDv * 2.8f, nutDv * 2.8f), (k + i * 7 + 1).ToString(), skin.GetStyle("e")))
                    {
                        stage = k + i * 7;
                        findLv = false;
                        StartCoroutine(taoAtkGach());

                    }
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1)) { findLv = false; cHOn = true; xoaAll(); }
    }

    void setRect()
    {
        // Measures how many pixels one world unit along x covers on screen. Every font size and
        // rectangle below scales from it. With nutDv = 40, style "c" gets font size 60 and style
        // "b" gets 28.
        nutDv = (Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)).x - Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)).x);
        mocOX = (Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 0f)).x);
        mocOY = (Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 0f)).x);
        skin.GetStyle("c").fontSize = (int)(nutDv * 1.5f);
        skin.GetStyle("e").fontSize = (int)(nutDv * 1.5f);
        skin.GetStyle("f").fontSize = (int)(nutDv * 0.9f);
        skin.GetStyle("h").fontSize = (int)(nutDv * 0.9f);
        skin.GetStyle("g").fontSize = (int)(nutDv * 0.9f);
        skin.GetStyle("i").fontSize = (int)(nutDv);
        skin.GetStyle("m").fontSize = (int)(nutDv);
        skin.GetStyle("n").fontSize = (int)(nutDv);
        skin.GetStyle("l").fontSize = (int)(nutDv * 2.5f);
        skin.GetStyle("b").fontSize = (int)(nutDv * .7f);
        rec2 = new Rect(mocOX - 2.5f * nutDv, mocOY + nutDv * 4.25f, nutDv * 5, nutDv * 1.8f);
        rec10 = new Rect(mocOX - nutDv * 5f, mocOY + nutDv * 3.5f, nutDv * 10, nutDv * 2.8f);
        rec14 = new Rect(mocOX - nutDv * 5f, mocOY + nutDv * 7f, nutDv * 10, nutDv * 2.8f);
        rec18 = new Rect(mocOX - nutDv * 5f, mocOY + nutDv * 10.5f, nutDv * 10, nutDv * 2.8f);
        rec19 = new Rect(mocOX - nutDv * 5f, mocOY + nutDv * 14f, nutDv * 10, nutDv * 2.8f);
        rec20 = new Rect(mocOX - nutDv * 5f, mocOY + nutDv * 17.5f, nutDv * 10, nutDv * 2.8f);
        rec1 = new Rect(mocOX - nutDv * 4.5f, mocOY + nutDv * 16, nutDv * 9, nutDv * 3);
        rec3 = new Rect(mocOX - nutDv * 4.5f, mocOY + nutDv * 4, nutDv * 9, nutDv * 3);
        rec4 = new Rect(mocOX - nutDv * 4.5f, mocOY + nutDv * 8, nutDv * 9, nutDv * 3);
        rec5 = new Rect(mocOX - nutDv * 4.5f, mocOY + nutDv * 12, nutDv * 9, nutDv * 3);
        // Touch area for drawing the bar: 20 units wide, centred horizontally, starting 7.5 units
        // above the bottom of the screen. Touches outside it only hide the preview.
        rec21 = new Rect(Screen.width / 2 - (nutDv * 10), Screen.height - (nutDv * 7.5f), nutDv * 20, nutDv * 9);
        rec13 = new Rect[4];
        float labelX = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)).x - (3 * nutDv);
        // GUI y counts down from the top while screen points count up from the bottom, hence the
        // subtraction from Screen.height.
        float labelY = Screen.height - Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)).y;
        for (int i = 0; i < 4; i++)
        {
            rec13[i] = new Rect(labelX, labelY - (0.1f * nutDv), nutDv * 6, nutDv * 2);
        }
        // HUD row 26 units above the bottom: rec15 shows lives, rec22 a frame, and rec23 the
        // mission texture inset by 0.25 units inside rec22.
        rec15 = new Rect(Screen.width / 2 - (8 * nutDv), Screen.height - (26f * nutDv), 2 * nutDv, 2 * nutDv); rec22 = new Rect(Screen.width / 2 - (5.25f * nutDv), Screen.height - (26f * nutDv), 2 * nutDv, 2 * nutDv); rec23 = new Rect(Screen.width / 2 - (5.025f * nutDv), Screen.height - (25.75f * nutDv), 1.5f * nutDv, 1.5f * nutDv);
        rec17 = new Rect(Screen.width / 2 - (2.5f * nutDv), Screen.height - (26f * nutDv), 5 * nutDv, 2 * nutDv);
        rec16 = new Rect(Screen.width / 2 + (3 * nutDv), Screen.height - (26f * nutDv), 5 * nutDv, 2 * nutDv);

    }

    /// <summary>
    /// Order matters. xoaAll empties the lists first, and CreateFloor sets floorHeight before the
    /// bar is placed at z -(20 / 2 + 4.5) = -14.5. toDefault resets Boxes before CreateBox fills
    /// it, and ramNho needs Boxes[0]. CreateBreakBall adds the first ball to the emptied list, so
    /// it becomes balls[0], placed at z -8.5.
    /// </summary>
    void atkKhoiDau()
    {
        xoaAll();
        CreateFloor(stage);
        CreateUser(0);
        user.transform.position = new Vector3(0, 0.5f, -(floorHeight / 2 + 4.5f));
        serveSign = 1;

        toDefault();
        CreateBox();
        CreateBreakBall();
        ramNho();
        balls[0].transform.position = new Vector3(0, 0.48f, -(floorHeight / 2 - 1.5f));


    }
    /// <summary>
    /// Builds the current stage, loads the mission texture, and shows "Ready?" after half a second.
    /// Sansang then launches the ball.
    /// </summary>
    IEnumerator taoAtkGach()
    {
        atkKhoiDau();
        taoAtkGachLv();
        mB = Resources.Load<Texture2D>("a/" + (mission + 1).ToString());
        yield return new WaitForSeconds(.5f);
        ready = true;
    }

    /// <summary>
    /// Rebuilds only the floor and box pool for a loaded game. The ball, bar and bricks come from
    /// the loadBong, loadPlayer and loadBricks calls around it. Play resumes after two seconds
    /// without the Ready step.
    /// </summary>
    IEnumerator loadAtkGach()
    {
        PlayMusic(5);
        CreateFloor(stage);
        CreateBox();
        serveSign = 1;
        pause = true;
        ramNho();
        mB = Resources.Load<Texture2D>("a/" + (mission + 1).ToString());
        yield return new WaitForSeconds(2f);
        pause = false; inGame = true;
        Abc[11].SetActive(true);

    }

    void toDefault()
    {

        enemyScore = 0;

        // Only the list is replaced, and the old box objects stay under Abc[0] until xoaAll
        // destroys them.
        Boxes = new List<GameObject>();
        cho = false;

    }

    /// <summary>
    /// Pools four inactive boxes. dropBox activates a free one when a brick breaks, and ramNho uses
    /// the first.
    /// </summary>
    void CreateBox()
    {
        Boxes = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            GameObject tem = Instantiate(Abc[1]);
            tem.transform.position = boxPos[i];
            Boxes.Add(tem);
            tem.SetActive(false);
            tem.transform.parent = Abc[0].transform;
        }
    }

    void CreateBreakBall()
    {
        GameObject tem = Instantiate(BallO[1]);
        tem.transform.parent = Abc[0].transform;
        balls.Add(tem.GetComponent<BallControl>());
    }

    void CreateBall()
    {
        GameObject tem = Instantiate(BallO[0]);
        tem.transform.parent = Abc[0].transform;
        balls.Add(tem.GetComponent<BallControl>());
        // Sets ao on whatever is balls[0]. That is the ball added just above only when the list
        // was empty.
        balls[0].ao = true;
        tem = Instantiate(BallO[1]);
        tem.transform.parent = Abc[0].transform;
        balls.Add(tem.GetComponent<BallControl>());
    }

    /// <summary>
    /// Always builds the same 16 x 20 field from Floor[1]. The id, which is the stage index, adds
    /// obstacle blocks only for ids 17 to 31.
    /// </summary>
    void CreateFloor(int id)
    {
        GameObject tem = Instantiate(Floor[1]);
        tem.transform.parent = Abc[0].transform;
        floorWidth = 16;
        floorHeight = 20;

        boxPos = new Vector3[] { new Vector3(-8, 0.73f, -10f),
                new Vector3(-8, 0.73f, -10f),
                new Vector3(-8, 0.73f, -10f),
                new Vector3(-8, 0.73f, -10f)
            };


        if (id == 17)
        {
            createAObs(new Vector3(5f, 2f, -2));
            createAObs(new Vector3(-3f, 2f, -1));

        }
        else if (id == 18)
        {
            createAObs(new Vector3(-5.5f, 2f, 2.5f));
            createAObs(new Vector3(5.5f, 2f, 2.5f));
            createAObs(new Vector3(3.5f, 2f, 8.5f));
            createAObs(new Vector3(-3.5f, 2f, 8.5f));
            createAObs(new Vector3(-0.5f, 2f, -.5f));
            createAObs(new Vector3(0.5f, 2f, -.5f));
        }
        else if (id == 19)
        {
            createAObs(new Vector3(-7.5f, 2f, -3.5f));
            createAObs(new Vector3(7.5f, 2f, -3.5f));
            createAObs(new Vector3(-1.25f, 2f, -0.5f));
            createAObs(new Vector3(1.25f, 2f, -0.5f));
            createAObs(new Vector3(6f, 2f, 9f));
            createAObs(new Vector3(-6f, 2f, 9f));
        }
        else if (id == 20)
        {
            createAObs(new Vector3(-7.5f, 2f, 0.5f));
            createAObs(new Vector3(-6.5f, 2f, 0.5f));
            createAObs(new Vector3(-5.5f, 2f, 0.5f));
            createAObs(new Vector3(-4.5f, 2f, 0.5f));

        }
        else if (id == 21)
        {
            createAObs(new Vector3(0f, 2f, -0.5f));
            createAObs(new Vector3(-1f, 2f, 4.5f));
            createAObs(new Vector3(1f, 2f, 4.5f));
            createAObs(new Vector3(0f, 2f, 5.5f));
            createAObs(new Vector3(-2f, 2f, 3.5f));
            createAObs(new Vector3(2f, 2f, 3.5f));
        }
        else if (id == 22)
        {
            for (int i = -3; i < 5; i++)
            {
                // A row of 8 blocks at z -0.5, from x -3.5 to 3.5.
                createAObs(new Vector3(i - 0.5f, 2f, -0.5f));
            }
        }
        else if (id == 23)
        {
            for (int i = -3; i < 5; i++)
            {
                for (int k = 0; k < 5; k++)
                {

                    // Keeps the two outer columns (x ±3.5, z -1 to 2) and the full top row at z 3:
                    // 10 + 6 = 16 blocks forming an open U.
                    if (Mathf.Abs(i - 0.5f) > 3f || k > 3)
                        createAObs(new Vector3(i - 0.5f, 2f, k - 1));
                }
            }
        }
        else if (id == 24)
        {
            for (int i = -7; i < 9; i++)
            {
                for (int k = -4; k < 6; k += 4)
                {
                    // For i from -7 to 8, only i = -7, -6, -5, 6, 7 and 8 pass, and each gets
                    // three rows at z -2, 2 and 6, giving 18 side blocks.
                    if (i > 5 || i < -4)
                        createAObs(new Vector3(i - 0.5f, 2f, k + 2));
                }
            }
            createAObs(new Vector3(0.5f, 2f, -3));
            createAObs(new Vector3(-0.5f, 2f, -3));
        }
        else if (id == 25)
        {
            // Rows at z 7, 4 and 1, each 8 blocks wide, with a short stem at x 0 below each. The
            // stem is two blocks for z 7 and 4 but one for z 1, because i > 2 fails there.
            for (int i = 7; i > 0; i -= 3)
            {
                for (int k = -3; k < 5; k++)
                {
                    createAObs(new Vector3(k - 0.5f, 2f, i));
                }
                createAObs(new Vector3(0f, 2f, i - 1));
                if (i > 2)
                    createAObs(new Vector3(0f, 2f, i - 2));
            }

        }

        else if (id == 26)
        {
            for (int i = 3; i > -4; i--)
            {
                createAObs(new Vector3(i, 2f, 6.5f));
            }
            for (int i = 5; i > 0; i--)
            {
                createAObs(new Vector3(0, 2f, i + 0.5f));
            }
        }
        else if (id == 27)
        {
            for (int i = 7; i > 1; i--)
            {
                createAObs(new Vector3(i + 0.5f, 2f, 6.5f));
            }
            for (int i = 7; i > 1; i--)
            {
                createAObs(new Vector3(i + 0.5f, 2f, 3.5f));
            }
            for (int i = 7; i > 1; i--)
            {
                createAObs(new Vector3(i + 0.5f, 2f, -1.5f));
            }
        }
        else if (id == 28)
        {
            createAObs(new Vector3(-4.5f, 2f, 0));
            createAObs(new Vector3(4.5f, 2f, 0));
            createAObs(new Vector3(0, 2f, 1.5f));

        }
        else if (id == 29)
        {
            // Five blocks at x 6, 3, 0, -3 and -6, all at z 1. Stage 29's bricks skip z 1 in these
            // same columns.
            for (int i = 7; i > -7; i -= 3)
            {
                createAObs(new Vector3(i - 1, 2f, 1));
            }
        }
        else if (id == 30)
        {
            createAObs(new Vector3(0f, 2f, -2));
        }

        else if (id == 31)
        {

            for (int j = 8; j > -1; j--)
            {
                createAObs(new Vector3(2.5f, 2f, j + 0.5f));
            }
        }



    }

    void CreateUser(int id)
    {
        GameObject tem = Instantiate(Players[0]);
        user = tem.GetComponent<UserPlayer>();
        user.id = id;
        // hanChe is the longest bar the player can draw. It is 6 by default, and Expand sets 9 and
        // Collapse sets 3.
        user.hanChe = 6;
        tem.transform.parent = Abc[0].transform;
        tem.transform.localScale = new Vector3(3, 0.5f, .5f);
    }

    /// <summary>
    /// HUD: score, the mission colour texture, lives, and the 1-based level number.
    /// </summary>
    void diemDap()
    {
        GUI.Box(rec16, userScore.ToString(), skin.GetStyle("h"));
        GUI.Box(rec22, "", skin.GetStyle("f")); GUI.DrawTexture(rec23, mB);
        GUI.Box(rec15, life.ToString(), skin.GetStyle("g"));
        GUI.Box(rec17, "Level " + (stage + 1).ToString(), skin.GetStyle("g"));

    }
    void userPlayerControlPhone()
    {

        foreach (Touch tou in Input.touches)
        {
            Vector2 tocDau = tou.position;
            // Flips y into GUI coordinates so the touch can be tested against rec21.
            tocDau.y = (Screen.height - tocDau.y);

            if (rec21.Contains(tocDau))
            {
                // Began records the start point and moves the live bar away. Moved updates the
                // preview, and Ended places the bar between the start and end points.
                if (tou.phase == TouchPhase.Began)
                {
                    b1 = Camera.main.ScreenToWorldPoint(tou.position);
                    chamDau();

                }
                if (tou.phase == TouchPhase.Ended)
                {
                    b2 = Camera.main.ScreenToWorldPoint(tou.position);
                    datThanh(b2, b1);

                }
                if (tou.phase == TouchPhase.Moved)
                {
                    viTriNhap(Camera.main.ScreenToWorldPoint(tou.position), b1);
                }
            }
            else
            {
                if (tou.phase == TouchPhase.Moved)
                {
                    nhapM.color = new Color32(255, 255, 255, 0);
                }
            }

        }
    }

    public void receiveEffect(Player p, int ef)
    {

        if (ef == 1)
        {
            // undCd records the kind of bar effect (1 for expand, -1 for collapse) only when no
            // timer is running (cdCo < 1). During a running effect the timer and length are
            // replaced but undCd keeps its earlier value.
            if (p.cdCo < 1) { p.undCd = 1; }
            p.cdCo = 12;
            p.hanChe = 9;
        }
        else if (ef == 2)
        {
            if (p.cdCo < 1)
            {
                p.undCd = -1;
            }
            p.cdCo = 15;
            p.hanChe = 3;
        }
        else if (ef == 3) { balls[0].vanToc = 6.5f; balls[0].unEf = -1; balls[0].setImg(2); balls[0].efCo = 10; }
        else if (ef == 4) { balls[0].vanToc = 10.5f; balls[0].unEf = 1; balls[0].setImg(1); balls[0].efCo = 10; }
        else if (ef == 5) { life++; }
    }

    /// <summary>
    /// moveName runs up to its first wait inside StartCoroutine, so it picks boxID and clears
    /// lanDau before receiveEffect applies boxID just after it.
    /// </summary>
    public void anDrtBox(Vector3 b)
    {
        if (music && !lanDau)
        {
            sound2.PlayOneShot(aud[4], 0.8f);
        }
        StartCoroutine(moveName(b + new Vector3(0, 0, 2)));
        receiveEffect(user, boxID);
    }

    /// <summary>
    /// Label text for effects 1 to 5. Any other id, including -1 from ramNho, gives a single space.
    /// </summary>
    void returnName(int id, int stt)
    {
        if (id == 1)
        {
            nameEff[stt] = "Expand";
        }
        else if (id == 2)
        {
            nameEff[stt] = "Collapse";
        }
        else if (id == 3)
        {

            nameEff[stt] = "Ball Slow Down";
        }
        else if (id == 4)
        {

            nameEff[stt] = "Ball Speed Up";
        }
        else if (id == 5)
        {

            nameEff[stt] = "+1 Life";
        }

        else
        {
            nameEff[stt] = " ";
        }
    }

    IEnumerator moveName(Vector3 pos)
    {
        int n = 0;
        // Takes the first free label slot. When all four are busy, n stays 0 and slot 0 is reused.
        for (int i = 0; i < 4; i++)
        {
            if (!showNaEff[i])
            {
                n = i;
                break;
            }
        }
        // Picks a random power-up id. Random.Range(5, 7) on ints returns 5 or 6, so the outer call
        // returns an id from 1 to 4 or from 1 to 5, and +1 Life (5) is the rarest. The first pickup
        // after ramNho keeps boxID -1, which gives no effect and a blank name.
        if (!lanDau)
        {
            boxID = Random.Range(1, Random.Range(5, 7));
        }
        else { lanDau = false; }
        returnName(boxID, n);
        showNaEff[n] = true;
        float labelX = Camera.main.WorldToScreenPoint(pos).x - (3 * nutDv);
        float labelY = Screen.height - Camera.main.WorldToScreenPoint(pos).y;
        // The label rises by 0.1 units per step over 10 steps of 0.09 s, about 0.9 s in all. It
        // stops early when a level-up or replay starts.
        for (int i = 0; i < 10; i++)
        {
            rec13[n] = new Rect(labelX, labelY - (0.1f * i * nutDv), nutDv * 6, nutDv * 2);
            if (lvUp || choiLai) { break; }
            yield return new WaitForSeconds(0.09f);
        }
        showNaEff[n] = false;

    }
    /// <summary>
    /// Two 1.5 s phases. The first shows the death particles with the ball hidden. The second puts
    /// the ball back at z -8.5 with speed 0 and the bar at z -14.5, and the ball is relaunched at
    /// speed 8 using the serveSign set to -1 by vcVsDeath.
    /// </summary>
    IEnumerator choBuaLai()
    {
        // With inGame false, Update skips touch control until this coroutine sets it back.
        inGame = false;
        Abc[11].SetActive(false);
        cho = false;
        GameObject tem = Instantiate(DeathPartical, balls[0].transform.position, balls[0].transform.rotation);
        balls[0].gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5F);
        balls[0].transform.position = new Vector3(0, 0.5f, -(floorHeight / 2 - 1.5f));
        Destroy(tem);
        balls[0].vanToc = 0f;
        balls[0].setImg(0);
        balls[0].gameObject.SetActive(true);
        user.transform.position = new Vector3(0, 0.5f, -(floorHeight / 2 + 4.5f));
        user.transform.rotation = Quaternion.identity;
        yield return new WaitForSeconds(1.5F);
        inGame = true;
        Abc[11].SetActive(true);
        balls[0].vanToc = 8f;
        balls[0].direct = new Vector3(1f, 0f, -Mathf.Tan(Mathf.PI / 2) * serveSign);


    }

    int xdSpawnPos(int p) { return p + 6; }

    public void xoaGach(gach g)
    {

        if (g.mau == mission)
        {
            diemThem++;
            // Example: three mission bricks in a row score 20 + 21 + 22 = 63 on both counters.
            userScore += 20 + diemThem; enemyScore += 20 + diemThem;
        }
        else
        {
            diemThem = -1;
        }

        // The brick's position is passed to dropBox before the brick is moved below the floor, so
        // the box appears where the brick was.
        StartCoroutine(dropBox(g.transform.position));
        g.transform.position = new Vector3(0, -10, 0);
        g.gameObject.SetActive(false);
        // The count runs while g is still in brickList, so a count of 1 means g is the last brick
        // of its colour. Removing g first would make this test wrong.
        if (brickList.Where(x => x.mau == g.mau).Count() == 1)
        {
            if (g.mau == mission)
            {
                lvUp = true;

            }
            else
            {
                choiLai = true;
            }
        }
        brickList.Remove(g);
    }

    IEnumerator dropBox(Vector3 pos)
    {
        yield return new WaitForSeconds(0.04f);
        // Random.Range on ints excludes the upper bound, so i runs from 0 to 99 and a box drops 9
        // times in 100, if a pooled box is inactive.
        int i = Random.Range(0, 100);
        List<GameObject> tem = Boxes.Where(x => x.gameObject.activeInHierarchy == false).ToList();
        if (i < 9 && tem.Count > 0)
        {
            tem[0].transform.position = pos;
            tem[0].SetActive(true);
            StartCoroutine(boxDroping(tem[0]));

        }
    }
    IEnumerator boxDroping(GameObject a)
    {
        // The box falls until it is 3 units past the bar line. With the bar at z -14.5 it stops at
        // z -17.5.
        float tgc = user.transform.position.z - 3;
        yield return new WaitForSeconds(0.02f);
        while (a.transform.position.z > tgc)
        {
            // An empty Boxes list means the stage was reset or cleared, so the loop ends instead
            // of moving a discarded box.
            if (Boxes.Count == 0)
            {
                break;
            }
            yield return new WaitForSeconds(.05f);
            if (Boxes.Count == 0)
            {
                break;
            }
            if (!pause)
            {
                // Moves 0.4 units every 0.05 s, about 8 units per second. While paused the loop
                // waits without moving.
                a.transform.position -= new Vector3(0, 0, .4f);
                if (a.transform.position.z <= tgc)
                {
                    a.SetActive(false);
                    break;
                }
            }
        }
    }

    public void viTriNhap(Vector3 v1, Vector3 v2)
    {
        // v2 is the touch start point. The preview shows only when drawing starts at or below z
        // -4.5 and at or right of x -10.
        if (v2.z <= -4.5f && v2.x >= -10f)
        {
            nhapM.color = new Color32(255, 255, 255, 150);
            // Vector3.Angle is unsigned (0 to 180), so the quadrant tests below turn it into a
            // signed y rotation. Example: start (0, 0, -10) and current (4, 0, -6) give v2 - v1 =
            // (-4, 0, -4) and angle 135. The last case then makes goc -45, the midpoint (2, 0.5,
            // -8), and the length 5.66, under a hanChe of 6.
            float goc = Vector3.Angle(v2 - v1, new Vector3(1, 0));
            if (v2.z <= v1.z && v2.x >= v1.x)
            {
                goc = Vector3.Angle(v2 - v1, new Vector3(1, 0));
            }
            else
            if (v2.z >= v1.z && v2.x <= v1.x)
            {
                goc = 180 - Vector3.Angle(v2 - v1, new Vector3(1, 0));
            }
            else
            if (v2.z >= v1.z && v2.x >= v1.x)
            {
                goc = -Vector3.Angle(v2 - v1, new Vector3(1, 0));
            }
            else
            if (v2.z <= v1.z && v2.x <= v1.x)
            {
                goc = -(180 - Vector3.Angle(v2 - v1, new Vector3(1, 0)));
            }
            nhapO.rotation = Quaternion.Euler(new Vector3(0f, goc, 0f));
            nhapO.position = new Vector3((v2 + v1).x / 2, 0.5f, (v2 + v1).z / 2);
            float ds = Vector3.Distance(v2, v1);
            ds = ds > user.hanChe ? user.hanChe : ds;
            nhapO.localScale = new Vector3(ds, 0.5f, 0.5f);

        }
        else
        {

            nhapM.color = new Color32(255, 255, 255, 0);
        }
    }

    public void chamDau()
    {

        // Moves the live bar out of play at z -20 while a new one is drawn, and shrinks the
        // preview to zero until the first Moved touch.
        user.transform.position = new Vector3(0, 0, -20);
        nhapM.color = new Color32(255, 255, 255, 150);
        nhapO.localScale = new Vector3(0, 0, 0);


    }

    /// <summary>
    /// Same placement as viTriNhap, applied to the live bar. The caller passes the end point first.
    /// If the start point fails the test, the bar stays where chamDau left it.
    /// </summary>
    public void datThanh(Vector3 v1, Vector3 v2)
    {
        nhapM.color = new Color32(255, 255, 255, 0);
        if (v2.z <= -4.5f && v2.x >= -10)
        {
            {
                float goc = Vector3.Angle(v2 - v1, new Vector3(1, 0));
                if (v2.z <= v1.z && v2.x >= v1.x)
                {
                    goc = Vector3.Angle(v2 - v1, new Vector3(1, 0));
                }
                else
                if (v2.z >= v1.z && v2.x <= v1.x)
                {
                    goc = 180 - Vector3.Angle(v2 - v1, new Vector3(1, 0));
                }
                else
                if (v2.z >= v1.z && v2.x >= v1.x)
                {
                    goc = -Vector3.Angle(v2 - v1, new Vector3(1, 0));
                }
                else
                if (v2.z <= v1.z && v2.x <= v1.x)
                {
                    goc = -(180 - Vector3.Angle(v2 - v1, new Vector3(1, 0)));
                }
                user.transform.rotation = Quaternion.Euler(new Vector3(0f, goc, 0f));
                user.transform.position = new Vector3((v2 + v1).x / 2, 0.5f, (v2 + v1).z / 2);
                float ds = Vector3.Distance(v2, v1);
                ds = ds > user.hanChe ? user.hanChe : ds;
                user.transform.localScale = new Vector3(ds, 0.5f, 0.5f);
            }
        }
    }

    void consHs()
    {
        // Inserts the score into the top three, shifting lower entries down. With 500, 300 and
        // 100, a score of 400 gives 500, 400 and 300. A tie does not enter, and the file is
        // written only when the table changes.
        if (userScore > highScore[0])
        {
            highScore[2] = highScore[1];
            highScore[1] = highScore[0];
            highScore[0] = userScore;
            saveDc();
        }
        else
        {
            if (userScore > highScore[1])
            {
                highScore[2] = highScore[1];
                highScore[1] = userScore;
                saveDc();
            }
            else
            {
                if (userScore > highScore[2])
                {
                    highScore[2] = userScore;
                    saveDc();
                }
            }
        }
    }

    void brickOver()
    {
        life -= 1;

        if (life < 1)
        {
            gameOver = true;
        }
    }

    /// <summary>
    /// Called when the ball is lost. serveSign = -1 flips the launch direction for the next serve. The
    /// bar preview is moved off screen. Only when u is true does a life go and the sound play.
    /// </summary>
    public void vcVsDeath(bool u)
    {
        serveSign = -1;
        cho = true;
        nhapO.position = new Vector3(0, 0, -20);
        if (u)
        {
            brickOver();
            PlayMusic(3);
        }
    }
    IEnumerator brickResult()
    {
        // Clearing gameOver before the first wait stops Update from starting this again. Balls are
        // hidden below the floor, and Escape is accepted only after half a second.
        gameOver = false; showScore = true;

        for (int i = 0; i < brickList.Count; i++) { brickList[i].tg = 100; }
        brickList = new List<gach>();
        enemyScore = 0;
        for (int i = 0; i < balls.Count; i++) { balls[i].transform.position = new Vector3(0, -5f, 0f); balls[i].direct = new Vector3(0, 0, 0); balls[i].gameObject.SetActive(false); }
        yield return new WaitForSeconds(0.5f);
        waitEs = true;

    }
    void xoaAll()
    {

        // Destroy is deferred to the end of the frame, so childCount stays fixed while the loop
        // runs. Objects created later in the same frame are not caught.
        balls = new List<BallControl>(); brickList = new List<gach>(); Boxes = new List<GameObject>();
        for (int i = 0; i < Abc[0].transform.childCount; i++)
        {
            Destroy(Abc[0].transform.GetChild(i).gameObject);
        }
        System.GC.Collect();
    }
    void toMainMenu()
    {
        // The score is ranked before chayMenu resets userScore to 0.
        waitEs = false; consHs();
        showScore = false;
        xoaAll();
        StartCoroutine(chayMenu());
    }

    /// <summary>
    /// Moves on to the next stage. lvUp is cleared before the first yield, so Update starts this
    /// only once. Here the stage goes up and two lives are added. resetStage() then sees lvUp false and
    /// takes one life back, so the net change is +1 (3 lives become 5, then 4).
    /// </summary>
    IEnumerator nextAtkStage()
    {
        hienThuong = true;
        nhapM.color = new Color32(255, 255, 255, 0);
        if (lvUp)
        {
            stage++; life += 2;
        }
        pause = true; lvUp = false;
        balls[0].vanToc = 0;
        yield return new WaitForSeconds(.1f);
        // Hides boxes still falling or waiting, so none carry into the next stage.
        for (int i = 0; i < Boxes.Count; i++)
        {

            Boxes[i].SetActive(false);
        }
        yield return new WaitForSeconds(1.2f);
        pause = false;
        hienThuong = false;
        userScore += brickList.Count * 10;
        // Clearing stage index 0 raises the unlock count to 1, which offers the first tile in
        // stage select.
        if (stage > highScore[3]) { highScore[3] = stage; }
        resetStage();
        yield return new WaitForSeconds(.5f);
        atkKhoiDau();
        taoAtkGachLv();
        mB = Resources.Load<Texture2D>("a/" + (mission + 1).ToString());
        yield return new WaitForSeconds(1.2f);
        ready = true;

    }
    /// <summary>
    /// Replays the same stage after a non-mission colour runs out. resetStage() runs before the first
    /// yield and clears choiLai there, so Update starts this coroutine only once. Because lvUp is
    /// false at that point, the replay costs one life, and the last life ends the game instead.
    /// </summary>
    IEnumerator choiLaiStage()
    {
        nhapM.color = new Color32(255, 255, 255, 0);
        if (stage > highScore[3]) { highScore[3] = stage; }
        resetStage();
        // When resetStage took the last life, gameOver is now set and the stage is not rebuilt.
        // Update then runs the game-over branch. mB is not reloaded, because the replayed stage
        // keeps the same mission.
        if (gameOver) yield break;
        yield return new WaitForSeconds(.5f);
        atkKhoiDau();
        taoAtkGachLv();
        yield return new WaitForSeconds(1.2f);
        ready = true;
    }
    void resetStage()
    {
        if (lvUp)
        {
            stage++;
            life += 1;
        }
        else
        {
            brickOver();
        }
        // Past the last stage the run wraps to stage 0, and all 35 tiles unlock (index 34 < 35).
        if (stage > 34) { highScore[3] = 35; stage = 0; }
        enemyScore = 0;
        Boxes = new List<GameObject>();
        lvUp = false;
        choiLai = false;
        inGame = false;
        Abc[11].SetActive(false);
        // A new bar replaces the old one, so any expand or collapse effect ends and the length
        // returns to 6.
        Destroy(user.gameObject);
        CreateUser(0);

        user.transform.position = new Vector3(0, 0.5f, -(floorHeight / 2 + 4.5f));
        // The ball is parked below the field with speed 0 until atkKhoiDau replaces it. This
        // method needs balls[0] to exist.
        balls[0].transform.position = new Vector3(0f, -15.25f, 0);
        balls[0].vanToc = 0;
        balls[0].setImg(0);
    }

    void loadPlayer(string a)
    {
        PlayerContainerXml plc = SaveLoad.LoadPlayer(Application.persistentDataPath + "/" + a);
        // Each saved entry creates a bar, and the last one created becomes user. The bar goes back
        // to its saved x on the fixed bar line, with the saved angle scaled by 5 degrees.
        for (int i = 0; i < plc.pL.Count; i++)
        {
            GameObject tem = Instantiate(Players[0]);
            user = tem.GetComponent<UserPlayer>();

            user.id = plc.pL[i].id;
            tem.transform.parent = Abc[0].transform;


            user.transform.position = new Vector3(plc.pL[i].locX, 0.5f, -(floorHeight / 2 + 4.5f));
            user.transform.rotation = Quaternion.Euler(new Vector3(0f, plc.pL[i].locA * 5, 0f));
            user.cdCo = plc.pL[i].cdCd;
            user.undCd = plc.pL[i].udD;
            // hanChe follows the sign of undCd: negative gives 3, positive gives 9, and zero
            // leaves it unchanged here.
            if (user.undCd < 0)
            {
                user.hanChe = 3;
            }
            else
            {
                if (user.undCd > 0)
                {
                    user.hanChe = 9;
                }
            }

        }

    }

    void loadBricks(string a)
    {
        BrickContainerXml grc = SaveLoad.loadGach(Application.persistentDataPath + "/" + a);
        for (int i = 0; i < grc.pL.Count; i++)
        {
            // A g below 1 means a straight brick. Otherwise g is the y rotation in degrees of an
            // angled brick. Positions are stored times 10, so a locX of 35 becomes x 3.5.
            if (grc.pL[i].g < 1)
            {
                GameObject tem = Instantiate(Abc[3], new Vector3((float)grc.pL[i].locX / 10, 0.73f, (float)grc.pL[i].locZ / 10), Quaternion.identity);
                gach tem2 = tem.GetComponent<gach>();
                tem2.setLv(grc.pL[i].lv);
                tem2.setImage(tem2.mau);
                tem.transform.parent = Abc[0].transform;
                brickList.Add(tem2);
            }
            else
            {
                GameObject tem = Instantiate(Abc[7], new Vector3((float)grc.pL[i].locX / 10, 0.73f, (float)grc.pL[i].locZ / 10), Quaternion.Euler(new Vector3(0f, grc.pL[i].g, 0)));
                gach tem2 = tem.GetComponent<gach>();
                tem2.setLv(grc.pL[i].lv);
                tem2.setImage(tem2.mau);
                tem.transform.parent = Abc[0].transform;
                brickList.Add(tem2);
            }

        }

    }

    void loadBong(string a)
    {
        BallXml blc = SaveLoad.loadBong(Application.persistentDataPath + "/" + a);
        // Position and direction are stored times 100000 and speed times 100, so a vt of 800
        // restores speed 8.
        GameObject tem = Instantiate(BallO[1], new Vector3(((float)blc.locX) / 100000, 0.75f, ((float)blc.locZ) / 100000), Quaternion.identity);
        BallControl tem2 = tem.GetComponent<BallControl>();
        tem2.direct = new Vector3(((float)blc.dx) / 100000, 0, ((float)blc.dz) / 100000); tem2.vanToc = ((float)blc.vt) / 100;
        tem.transform.parent = Abc[0].transform;
        tem2.efCo = blc.efC;
        // The speed restores the effect look: above 9 counts as sped up, below 7 as slowed, and 8
        // keeps the normal image.
        if (tem2.vanToc > 9) { tem2.unEf = 1; tem2.setImg(1); }
        else if (tem2.vanToc < 7) { tem2.unEf = -1; tem2.setImg(2); }
        balls.Add(tem2);

    }

    void loadGM(string a)
    {
        GMXml gmx = SaveLoad.loadGM(Application.persistentDataPath + "/" + a);
        stage = gmx.man;
        life = gmx.life;
        userScore = gmx.uScore;
        enemyScore = gmx.eScore;
        mission = gmx.mT;
    }

    void saveGM(string a)
    {
        SaveLoad.SaveGM(SaveLoad.createGM(), Application.persistentDataPath + "/" + a);
    }

    /// <summary>
    /// Reads the three scores and the unlock count. highScore[4] is left as it is.
    /// </summary>
    void loadDc()
    {
        hsXml tem = SaveLoad.loadHS(Application.persistentDataPath + "/" + "hs.Xml");
        highScore[0] = tem.hs1;
        highScore[1] = tem.hs2;
        highScore[2] = tem.hs3;
        highScore[3] = tem.lv;

    }

    void savePlayer(string a)
    {
        List<Player> tems = new List<Player>();
        // SaveLoad.createPLX takes a list, so the single bar is wrapped in one.
        tems.Add(user);
        SaveLoad.SavePlayer(SaveLoad.createPLX(tems), Application.persistentDataPath + "/" + a);
    }

    void saveBricks(string a)
    {
        // brickList no longer holds broken bricks, because xoaGach removes each one.
        SaveLoad.SaveGach(SaveLoad.createGLX(brickList), Application.persistentDataPath + "/" + a);
    }

    void saveBong(string a)
    {
        SaveLoad.SaveBong(SaveLoad.createBall(balls[0]), Application.persistentDataPath + "/" + a);
    }
    void saveDc()
    {
        SaveLoad.SaveHS(SaveLoad.taoHsX(), Application.persistentDataPath + "/" + "hs.Xml");
    }

    /// <summary>
    /// The first argument is the colour code that taoAtkGachLv also assigns to mission.
    /// </summary>
    void createAGach(int lv, Vector3 pos)
    {
        GameObject tem = Instantiate(Abc[3], pos, Quaternion.identity);
        gach tem2 = tem.GetComponent<gach>();
        tem2.setLv(lv);
        tem.transform.parent = Abc[0].transform;
        brickList.Add(tem2);
    }
    /// <summary>
    /// Angled brick from Abc[7], turned a degrees about y.
    /// </summary>
    void createANgGach(int lv, Vector3 pos, float a)
    {
        GameObject tem = Instantiate(Abc[7], pos, Quaternion.identity);
        gach tem2 = tem.GetComponent<gach>();
        tem2.setLv(lv); tem.transform.rotation = Quaternion.Euler(new Vector3(0f, a, 0));
        tem.transform.parent = Abc[0].transform;
        brickList.Add(tem2);
    }
    void createANOb2(Vector3 pos, float a)
    {
        GameObject tem = Instantiate(Abc[10], pos, Quaternion.identity);
        tem.transform.rotation = Quaternion.Euler(new Vector3(0f, a, 0));
        tem.transform.parent = Abc[0].transform;
    }
    /// <summary>
    /// Obstacle blocks use Abc[6], the same prefab as the stage-select tiles.
    /// </summary>
    void createAObs(Vector3 pos)
    {
        GameObject tem = Instantiate(Abc[6], pos, Quaternion.identity);
        tem.transform.parent = Abc[0].transform;
    }

    /// <summary>
    /// Lays out the bricks for the current stage and sets mission. Each branch walks a grid,
    /// filters cells with a condition and picks a colour from 0 to 6. Bricks stay within about x -8
    /// to 8 of the 16-wide field. A stage outside 0 to 34 adds no bricks and leaves mission
    /// unchanged.
    /// </summary>
    void taoAtkGachLv()
    {
        int mau = 0;
        if (stage == 0)
        {

            for (int i = -6; i < 7; i++)
            {
                for (int l = 3; l < 9; l++)
                {
                    // Keeps the four columns on each side (|i| > 2), six rows each: 24 bricks of
                    // colour 0 on the right and 24 of colour 2 on the left.
                    if (i > 2 || i < -2)
                        createAGach(i > 2 ? 0 : 2, new Vector3(i, 0.73f, l));


                }

            }
            mission = 0;
        }
        else if (stage == 1)
        {

            for (int i = -4; i < 5; i++)
            {
                for (int l = 3; l < 10; l++)
                {
                    // Column 0 is left empty. Each side gets 4 columns of 7 rows, and the left
                    // side (colour 5) is the mission.
                    if (i == 0)
                        ;
                    else
                        createAGach(i > 0 ? 2 : 5, new Vector3(i, 0.73f, l));


                }

            }
            mission = 5;
        }

        else if (stage == 2)
        {

            for (int i = -6; i < 8; i++)
            {
                for (int l = 2; l < 10; l++)
                {
                    if (i > 5)
                    {
                        mau = 0;
                    }
                    else if (i < -4)
                    {
                        mau = 2;
                    }
                    else
                    {
                        mau = 4;
                    }
                    // Surviving columns are i = 6 and 7 (colour 0), -6 and -5 (colour 2) and -1 to
                    // 2 (colour 4), each 8 rows tall. That gives 32 mission bricks.
                    if ((i < 6 && i > 2) || (i > -5 && i < -1))
                        ;
                    else
                        createAGach(mau, new Vector3(i - 0.5f, 0.73f, l));


                }

            }
            mission = 4;
        }

        else if (stage == 3)
        {

            for (int j = 10; j > 4; j--)
            {
                for (int i = -5; i < 7; i++)
                {
                    // Row colours cycle as j % 3 (1, 0, 2, 1, 0, 2 for j = 10 to 5). Beyond |x| 2
                    // each row rises by |x|, forming a V. For x -5.5 and j 10 that gives z 7.5.
                    createAGach(j % 3, new Vector3(i - 0.5f, 0.73f, Mathf.Abs(i - 0.5f) > 2 ? (j - 0.5f - 7.5f) + Mathf.Abs(i - 0.5f) : (j - 6.5f)));


                }

            }
            mission = 2;
        }

        else if (stage == 4)
        {

            for (int l = 9; l > 0; l--)
            {
                for (int i = -6; i < 8; i++)
                {
                    if (((i + 6) % 4) > 1)
                    {
                        mau = 0;
                    }
                    else
                    {
                        mau = 3;
                    }
                    // Diamond: the allowed half-width |x| / 2 shrinks as l moves away from 6. Row
                    // l = 6 keeps all 14 columns, and row l = 1 keeps none.
                    if (Mathf.Abs(i - 0.5f) / 2 < 5 - Mathf.Abs(6 - l))
                    {
                        createAGach(mau, new Vector3(i - 0.5f, 0.73f, l - 2));
                    }


                }

            }
            mission = 3;
        }

        else if (stage == 5)
        {

            for (int j = -6; j < 6; j++)
            {
                for (int l = 4; l < 8; l++)
                {
                    if (j > 1)
                    {
                        mau = 6;
                    }
                    else if (j < -2)
                    {
                        mau = 3;
                    }
                    else
                    {
                        mau = 1;
                    }

                    // Twelve columns in three bands of four (colours 3, 1 and 6) over z 3 to 6.
                    // The block below adds 18 more colour 1 bricks over z 7 to 9.
                    createAGach(mau, new Vector3(j + 0.5f, 0.73f, l - 1));


                }

            }
            for (int j = -3; j < 3; j++)
            {
                for (int l = 8; l < 11; l++)
                {
                    createAGach(1, new Vector3(j + 0.5f, 0.73f, l - 1));


                }

            }
            mission = 1;
        }


        else if (stage == 6)
        {

            for (int j = -6; j < 6; j++)
            {
                for (int l = -1; l < 10; l++)
                {
                    if (l < 7 && l > 3 && j < -3)
                    {
                        mau = 2;
                    }
                    else
                        if (l > 8)
                    {
                        mau = 2;
                    }
                    else
                        if (l > 3)
                    {
                        mau = 3;
                    }
                    else
                    {
                        mau = 4;
                    }
                    // Columns j > 3 and j = -4 and -3 are skipped, as are rows l = 2, 7 and 8. The
                    // colour rules above split the rest into bands.
                    if ((j > 3) || (j > -5 && j < -2))
                        continue;
                    if ((l < 9 && l > 6) || (l > 1 && l < 3))
                        continue;
                    createAGach(mau, new Vector3(j + 0.5f, 0.73f, l));

                }

            }

            mission = 2;
        }
        else if (stage == 7)
        {
            int k = -1;
            for (int j = 10; j > 5; j--)
            {
                k++;
                for (int l = -6; l < 7; l++)
                {
                    if (j > 9 && (l < -1 || l > 1))
                    {
                        continue;
                    }
                    // Each row drops 1.5 extra units, so rows sit at z 10.5, 8, 5.5, 3 and 0.5.
                    // Colours follow j % 4 (2, 1, 0, 3, 2), and the top row keeps only x -1 to 1.
                    createAGach(j % 4, new Vector3(l, 0.73f, j + 0.5f - k * 1.5f));

                }

            }

            mission = 2;
        }
        else if (stage == 8)
        {

            for (int j = 11; j > 0; j--)
            {
                for (int l = -7; l < 8; l++)
                {
                    if (l > 3)
                        mau = 6;
                    else if (l > -3) mau = 3;
                    else
                        mau = 1;
                    // Keeps a cell only where j % 3 matches |l| % 4, giving a sparse diagonal
                    // pattern. Colours are banded by column.
                    if (j % 3 == (Mathf.Abs(l) % 4))
                    {
                        createAGach(mau, new Vector3(l, 0.73f, j - 2.5f));
                    }


                }

            }
            mission = 3;
        }
        else if (stage == 9)
        {
            for (int j = 11; j > 4; j--)
            {
                // The top row is colour 2, the next is colour 3, and the five rows below are
                // mission colour 0.
                if (j > 10)
                    mau = 2;
                else if (j > 9) mau = 3; else mau = 0;
                for (int l = -4; l < 5; l++)
                {


                    createAGach(mau, new Vector3(l, 0.73f, j - 2.5f));
                }

            }

            mission = 0;
        }
        else if (stage == 10)
        {

            for (int j = 11; j > 0; j--)
            {
                if (j > 7)
                    mau = 5;
                else mau = 1;
                for (int l = -5; l < 6; l++)
                {
                    // Keeps cells where j % 3 equals |l| % 3 + 1. Rows above 7 are colour 5 (the
                    // mission) and the rest are colour 1.
                    if (j % 3 == Mathf.Abs(l) % 3 + 1)
                        createAGach(mau, new Vector3(l, 0.73f, j - 2.5f));


                }

            }
            mission = 5;
        }

        else if (stage == 11)
        {
            for (int j = 10; j > 3; j--)
            {
                for (int l = -5; l < -3; l++)
                {
                    createAGach(0, new Vector3(l, 0.73f, j - 2.5f));
                    createAGach(1, new Vector3(l + 9, 0.73f, j - 2.5f));
                    if (j > 7 || j < 6)
                    {
                        createAGach(4, new Vector3(l + 3.5f, 0.73f, j - 1.5f));
                        createAGach(4, new Vector3(l + 5.5f, 0.73f, j - 1.5f));
                    }
                }
            }


            mission = 4;
        }

        else if (stage == 12)
        {
            for (int j = 10; j > 5; j--)
            {
                for (int l = -3; l < 4; l++)
                {
                    createAGach(2, new Vector3(l, 0.73f, j + 0.5f));
                    if (j > 8 && l < 0)
                    {
                        createAGach(1, new Vector3(l - 3, 0.73f, j + 0.5f));
                        createAGach(5, new Vector3(l + 7, 0.73f, j + 0.5f));
                    }
                }
            }
            for (int l = -5; l < 6; l++)
            {
                createAGach(2, new Vector3(l, 0.73f, 5.5f));
            }


            mission = 2;
        }
        else if (stage == 13)
        {

            for (int j = 10; j > -2; j--)
            {
                if (j > 7)
                    mau = 2;
                else if (j < 2) mau = 6;
                else
                    mau = 1;
                for (int l = -7; l < -3; l++)
                {
                    createAGach(mau, new Vector3(l - 0.5f, 0.73f, j + 0.5f));
                }
            }

            mission = 1;
        }

        else if (stage == 14)
        {
            for (int j = 7; j > 2; j--)
            {
                for (int l = -7; l < -2; l++)
                {
                    createAGach(3, new Vector3(l - 0.5f, 0.73f, j + 0.5f));
                    createAGach(3, new Vector3(l + 10.5f, 0.73f, j + 0.5f));
                    if (j > 6)
                    {
                        createAGach(0, new Vector3(l + 4.5f, 0.73f, j + 0.5f));
                    }
                }
            }
            createAGach(0, new Vector3(2.5f, 0.73f, 7.5f));
            createAGach(3, new Vector3(0f, 0.73f, 3.5f));
            createAGach(3, new Vector3(0f, 0.73f, 2.5f));


            mission = 3;
        }
        else if (stage == 15)
        {
            for (int j = 10; j > 0; j--)
            {
                for (int l = -7; l < 9; l++)
                {
                    if (Mathf.Abs(l) < 5 - Mathf.Abs(7 - j))
                    {
                        // Diamond centred on row 7. The colour (j + |l|) % 6 + 1 cycles through 1
                        // to 6, and 6 is the mission.
                        createAGach((j + Mathf.Abs(l)) % 6 + 1, new Vector3(l, 0.73f, j - 2.5f));
                    }
                }

            }


            mission = 6;
        }
        else if (stage == 16)
        {
            for (int j = 8; j > 1; j--)
            {
                for (int l = -3; l < 4; l++)
                {
                    createAGach(5, new Vector3(l, 0.73f, j + 0.5f));
                }
            }
            for (int l = -5; l < 6; l++)
            {
                createAGach(0, new Vector3(l, 0.73f, 10.5f));
            }
            for (int j = 0; j < 9; j++)
            {
                createAGach(2, new Vector3(-7.5f, 0.73f, j));
            }
            for (int j = 0; j < 9; j++)
            {
                createAGach(4, new Vector3(7.5f, 0.73f, j));
            }


            mission = 5;
        }
        else if (stage == 17)
        {
            int g = -1;
            for (int j = -6; j < 7; j += 2)
            {
                g++;
                for (int l = 3; l < 10; l += 2)
                {

                    // g shifts each column 0.5 units further up than the last, staggering the
                    // grid. Colours follow (l + 1) % 4, giving 0, 3, 2 and 1 for l = 3, 5, 7 and
                    // 9.
                    createAGach(Mathf.Abs(l + 1) % 4, new Vector3(j, 0.73f, l + g * .5f - 2.5F));
                }
            }

            mission = 0;
        }

        else if (stage == 18)
        {
            for (int j = -6; j < 8; j++)
            {
                for (int l = 0; l < 10; l++)
                {
                    if (l < 9 && l > 3 && j < 4 && j > -3)
                    {
                        mau = 1;
                    }
                    else
                        if (l > 8)
                    {
                        mau = 0;
                    }
                    else
                        if (j < -3)
                    {
                        mau = 4;
                    }
                    else
                        if (j > 3)
                    {
                        mau = 6;
                    }
                    else
                    {
                        mau = 0;
                    }
                    if ((j < 6 && j > 3) || (j > -5 && j < -2))
                        continue;
                    if ((l < 9 && l > 6) || (l > 1 && l < 4))
                        continue;
                    createAGach(mau, new Vector3(j - 0.5f, 0.73f, l + 0.5f));

                }

            }

            mission = 1;
        }

        else if (stage == 19)
        {
            for (int j = 7; j > 4 ; j--)
            {
                for (int l = -6; l < 8; l++)
                {
                    if (l > 3)
                    {
                        mau = 4;
                    }
                    else
                        if (l > -3)
                    {
                        mau = 6;
                    }
                    else
                    {
                        mau = 1;
                    }
                    // Beyond |x| 2 the z falls with distance from centre, forming an arch. The two
                    // colour 6 bricks at x 0 join the mission colour's count.
                    createAGach(mau, new Vector3(l - 0.5f, 0.73f, Mathf.Abs(l - 0.5f) > 2 ? 9f - ((j - 0.5f - 6.5f) + Mathf.Abs(l - 0.5f)) : (j + 1.5f)));
                
                }
            }
            createAGach(6, new Vector3(0, 0.73f, 2));
            createAGach(6, new Vector3(0, 0.73f, 3));
            mission = 6;
        }
        else if (stage == 20)
        {
            for (int j = 10; j > -2; j--)
            {
                if (j > 7)
                    mau = 3;
                else if (j == -1)
                    mau = 6;
                else
                    mau = 2;
                for (int l = -7; l < -3; l++)
                {
                    // Row j = 0 is left empty, and the top rows skip column l = -4.
                    if (j > 7 && l > -5 || j == 0)
                        continue;

                    createAGach(mau, new Vector3(l - 0.5f, 0.73f, j + 0.5f));
                }
            }

            mission = 2;
        }

        else if (stage == 21)
        {
            for (int j = 10; j > 1; j--)
            {
                // mau starts at 0 and is changed only once j drops below 8, so rows 10 to 8 are
                // colour 0 and the rest colour 1.
                if (j < 8)
                    mau = 1;
                for (int l = -6; l < 7; l += 2)
                {
                    if (((j + Mathf.Abs(l)) % 3) < 2)
                        createAGach(mau, new Vector3(l, 0.73f, j - 2.5f));


                }

            }
            mission = 1;
        }
        else if (stage == 22)
        {
            for (int j = -7; j < 9; j++)
            {
                if (j > 4)
                    mau = 5;
                else if (j > -4)
                    mau = 3;
                else
                    mau = 1;
                for (int l = 8; l < 11; l++)
                {
                    if (Mathf.Abs(j - 0.5f) > 4 && l < 8 || l == 1)
                        continue;
                    // Columns beyond |x| 4 sit higher (z 6.5 to 8.5) than the inner ones (z 2.5 to
                    // 4.5).
                    createAGach(mau, new Vector3(j - 0.5f, 0.75f, Mathf.Abs(j - 0.5f) > 4 ? l - 1.5f : l - 5.5f));
                }

            }

            mission = 3;
        }

        else if (stage == 23)
        {
            for (int j = -2; j < 4; j++)
            {
                for (int l = 1; l < 5; l++)
                {
                    if (l > 2 && l < 4)
                        createAGach(0, new Vector3(j - 0.5f, 0.75f, l - 1));
                    if (l > 1 && j > -1)
                    {
                        createAGach(2, new Vector3(j - 6.5f, 0.75f, l + 6.5f));
                        createAGach(3, new Vector3(j + 3.5f, 0.75f, l + 6.5f));
                    }
                    if (l > 1 && j > -2)
                    {
                        createAGach(4, new Vector3(j - 0.5f, 0.75f, l + 6.5f));
                    }
                }
            }

            mission = 4;
        }

        else if (stage == 24)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int l = 1; l < 4; l++)
                {
                    createAGach(2, new Vector3(j - 7.5f, 0.75f, l + 6));
                    createAGach(2, new Vector3(j + 5.5f, 0.75f, l + 6));
                    if (j < 2)
                        createAGach(1, new Vector3(j - 7.5f, 0.75f, l + 2));
                    if (j < 2)
                        createAGach(4, new Vector3(j - 7.5f, 0.75f, l - 2));
                    if (j > 0)
                        createAGach(3, new Vector3(j + 5.5f, 0.75f, l + 2));
                    if (j > 0)
                        createAGach(5, new Vector3(j + 5.5f, 0.75f, l - 2));
                }
            }

            mission = 2;
        }
        else if (stage == 25)
        {
            for (int j = 9; j > 0; j--)
            {
                if (j > 8)
                    mau = 5;
                else
                    if (j > 7)
                    mau = 1;
                else
                {
                    mau = 3;
                }
                for (int l = -3; l < 4; l++)
                {
                    if (j == 7 || j == 4 || j == 1 || (l == 0 && j < 7))
                    {
                        continue;
                    }
                    createAGach(mau, new Vector3(l, 0.73f, j));
                }
            }
            mission = 3;
        }
        else if (stage == 26)
        {
            for (int j = 10; j > 6; j--)
            {
                for (int l = -3; l < 4; l++)
                {
                    // Colour 6 rows above z 6.5, where floor id 26 puts a row of obstacle blocks.
                    // The columns below flank the obstacle column at x 0.
                    createAGach(6, new Vector3(l, 0.73f, j + 0.5f));
                }
            }
            for (int j = 0; j < 6; j++)
            {
                createAGach(1, new Vector3(-1, 0.73f, j + 0.5f));
                createAGach(5, new Vector3(1, 0.73f, j + 0.5f));
                createAGach(2, new Vector3(-2, 0.73f, j + 0.5f));
                createAGach(0, new Vector3(2, 0.73f, j + 0.5f));
            }

            mission = 6;
        }

        else if (stage == 27)
        {
            for (int j = 10; j > 6; j--)
            {
                for (int l = 3; l < 7; l++)
                {
                    createAGach(0, new Vector3(l + 0.5f, 0.73f, j + 0.5f));
                    createAGach(0, new Vector3(l, 0.73f, j - 7.5f));

                    if (j > 9)
                    {
                        createAGach(3, new Vector3(l + 1.5f, 0.73f, j - 5.5f));
                        createAGach(2, new Vector3(l + 1.5f, 0.73f, j - 4.5f));
                        createAGach(5, new Vector3(l + 1.5f, 0.73f, j - 12.5f));
                    }
                }
            }
            mission = 0;
        }
        else if (stage == 28)
        {
            for (int j = 11; j > 6; j--)
            {
                for (int l = 3; l < 7; l++)
                {


                    createAGach(5, new Vector3(l + 1.5f, 0.73f, j - 6));
                    createAGach(5, new Vector3(l - 10.5f, 0.73f, j - 6));
                    if (j > 9 && l > 3)
                    {
                        createAGach(0, new Vector3(l + 1.5f, 0.73f, j - 11));
                        createAGach(2, new Vector3(l - 11.5f, 0.73f, j - 11));
                    }
                }
            }
            mission = 5;
        }

        else if (stage == 29)
        {
            for (int j = 7; j > -7; j -= 3)
            {
                for (int l = 0; l < 8; l++)
                {
                    // Row l = 1 is skipped, where floor id 29 puts obstacle blocks at the same x
                    // values (6, 3, 0, -3, -6).
                    if (l > 1)
                    {
                        createAGach(4, new Vector3(j - 1, 0.73f, l));
                    }
                    else if (l != 1)
                    {
                        createAGach(0, new Vector3(j - 1, 0.73f, l));
                    }
                }
            }
            mission = 4;
        }

        else if (stage == 30)
        {
            for (int j = 5; j > -4; j--)
            {
                for (int l = 4; l < 8; l++)
                {
                    createAGach(2, new Vector3(j - 1, 0.73f, l + 2));
                }
            }
            createAGach(0, new Vector3(-0.5f, 0.73f, 1));
            createAGach(0, new Vector3(0.5f, 0.73f, 1));
            createAGach(0, new Vector3(-0.5f, 0.73f, 0));
            createAGach(0, new Vector3(0.5f, 0.73f, 0));
            mission = 2;
        }
        else if (stage == 31)
        {
            for (int j = 9; j > 4; j--)
            {
                for (int l = 1; l < 9; l++)
                {
                    if (l > 6)
                        mau = 1;
                    else if (l > 4)
                        mau = 2;
                    else if (l < 2)
                        mau = 5;
                    else
                        mau = 3;
                    createAGach(mau, new Vector3(j - 1.5f, 0.73f, l));
                }
            }
            int g = -1;
            for (int j = -1; j < 7; j += 2)
            {
                g++;
                for (int l = -6; l < 2; l += 2)
                {
                    // The angle ((j + 2) % 3 + 1) * 25 gives 50, 25, 75 and 50 for rows j = -1, 1,
                    // 3 and 5. g shifts the rows to z 0.5, 3, 5.5 and 8.
                    createANgGach(1, new Vector3(l, 0.73f, j+1.5f + g*.5f), ((j + 2) % 3 + 1) * 25);
                }
            }

            mission = 1;
        }
        else if (stage == 32)
        {
            int g = -1;
            for (int j = 2; j < 8; j += 2)
            {
                g++;
                for (int l = -6; l < 7; l += 2)
                {
                    // The angles are 75, 15 and 45 for j = 2, 4 and 6.
                    createANgGach(2, new Vector3(l, 0.73f, j + 1.5f + g * .5f), ((j + 2) % 6 + 1) * 15);
                }
            }
            createAGach(4, new Vector3(-7.5f, 0.73f, -1));
            createAGach(6, new Vector3(7.5f, 0.73f, -1));
            createAGach(0, new Vector3(-7.5f, 0.73f, 10.5f));
            createAGach(1, new Vector3(7.5f, 0.73f, 10.5f));
            mission = 2;
        }
        else if (stage == 33)
        {
            for (int j = -1; j < 6; j += 2)
            {

                for (int l = -6; l < 7; l += 4)
                {

                    // Colour ((l + 6) / 4) % 4 + 1 gives 1 to 4 across the columns. Integer
                    // division truncates toward zero, so j / 2 is 0 for j = -1 and 1, giving 30°,
                    // while j = 3 gives 60° and j = 5 gives 30°. The straight colour 0 bricks
                    // below are the mission.
                    createANgGach(((l + 6) / 4) % 4 + 1, new Vector3(l, 0.73f, j+2), 30 * (((Mathf.Abs(j / 2)) % 2) + 1));
                }
            }
            for (int j = 0; j < 12; j += 2)
            {

                for (int l = -6; l < 5; l += 4)
                {

                    createAGach(0, new Vector3(l+2, 0.73f, j - .5F));
                }
            }
            mission = 0;
        }

        else if (stage == 34)
        {
            for (int j = -6; j < 7; j += 2)
            {
                // Column index (j + 6) / 2 runs from 0 to 6. Even columns are colour 6, the
                // mission, and odd ones take index % 4 (1, 3, 1). Bricks turned 25° sit at z 1.5
                // and 6.5, and those turned 75° at z 4 and 9.
                if ((j + 6) / 2 % 2==0)
                {
                    mau = 6;
                }
                else
                {
                    mau = (j + 6) / 2 % 4;
                }
                for (int l = 0; l < 10; l += 5)
                {
                   
                    createANgGach(mau, new Vector3(j, 0.73f, l + 1.5f), 25f);
                }
            }
            for (int j = -6; j < 7; j += 2)
            {
                if ((j + 6) / 2 % 2==0)
                {
                    mau = 6;
                }
                else
                {
                    mau = (j + 6) / 2 % 4;
                }
                for (int l = 0; l < 11; l += 5)
                {
                    if (l == 0)
                        continue;
                    createANgGach(mau, new Vector3(j, 0.73f, l - 1), 75f);
                }
            }
            mission = 6;
        }
    }
    public void PlayMusic(int n)
    {
        // Clips play only while sound is on, on the first AudioSource.
        if (music)
            sound.PlayOneShot(aud[n], 50);
    }

    void comScore()
    {
        // Game-over panel. It shows the final score and the best score, which is current only
        // after consHs runs on leaving this screen.
        GUI.Box(new Rect(mocOX - nutDv * 8, mocOY - nutDv * 2, nutDv * 16, nutDv * 8), "GAME OVER", skin.GetStyle("l"));
        GUI.Box(new Rect(mocOX - nutDv * 7, mocOY + nutDv * 8, nutDv * 14, nutDv * 2), "<color=#ffffff> Score: " + userScore + "</color>", skin.GetStyle("i"));
        GUI.Box(new Rect(mocOX - nutDv * 7, mocOY + nutDv * 13, nutDv * 14, nutDv * 2), "<color=#ffffff> High Score: " + highScore[0] + "</color>", skin.GetStyle("i"));
    }
    /// <summary>
    /// Places the first pooled box on the bar line at z -14.5 as an opening pickup. boxID -1 and
    /// lanDau make that first pickup silent and effect-free. It needs CreateBox to have filled
    /// Boxes first.
    /// </summary>
    void ramNho()
    {
        boxID = -1;
        Boxes[0].transform.position = new Vector3(0, .5f, -14.5f);
        Boxes[0].SetActive(true);
        lanDau = true;
    }
}
