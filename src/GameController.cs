/*
 * Runs a 5×5 sliding word-block puzzle. A level number picks a layout, CreateBoard turns it into
 * named cell objects under a Board parent, and each WASD key or swipe tries to push every block
 * one cell in that direction. allMove finds the blocks by raycasts, FindMoveObjs decides whether
 * each block slides into an empty cell, fills a matching waiting cell or combines with a neighbour
 * using the exchange table read from a CSV, and collision applies those outcomes when the short
 * move animation ends. Cell state lives in object names such as block(i,j), empty(i,j),
 * waiting(i,j) or finishedN, so renaming a cell is how it changes kind. Update drives every
 * animation through countdown fields and returns early while one is running, and once every
 * waiting cell is filled it unlocks and saves the next level and loads it behind a fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;
public class GameController : MonoBehaviour
{
    #region 初始设置
    //棋盘大小
    public const int height = 5;
    public const int width = 5;
    //每步长度
    public const float path = 1.325f;
    //棋盘初始位置
    public const float bottom = -2.65f;
    /// <summary>
    /// A cell (i,j) is centred at (left + i*path, bottom + j*path), so i counts columns from the
    /// left and j counts rows from the bottom; with five cells the centres run from -2.65 to 2.65,
    /// since -2.65 + 4*1.325 = 2.65.
    /// </summary>
    public const float left = -2.65f;
    //各关卡棋盘布局
    private int[,] board;
    //最大关卡
    public const int maxLevel = 20;
    //当前关卡
    public int level;
    //已解锁关卡
    int SavedLevel;
    
    //记录选中物体
    private GameObject choice;
    /// <summary>
    /// The block being judged and its grid coordinates; allMove and the reset step in Update set
    /// both before FindMoveObjs or collision read them.
    /// </summary>
    private Pos choicePos;
    //物体备份数组
    private List<Transform> AllObjs;
    /// <summary>
    /// FindMoveObjs fills these lists in step, so index k in MoveObjs, MoveWord and StaticObj names
    /// the moving cell, its word sprite and the cell it runs into; allMove replaces all of these
    /// lists on each move.
    /// </summary>
    private List<GameObject> MoveObjs;
    private List<GameObject> StaticObj;
    /// <summary>
    /// Background renderers of cells a block could not enter, flashed during the move animation.
    /// </summary>
    private List<SpriteRenderer> IncorrectObjs;
    private List<Transform> MoveWord;
    /// <summary>
    /// Cells whose word was replaced by an exchange; Update briefly enlarges them after the move.
    /// </summary>
    private List<GameObject> ScaleObjs;

    private Transform FinalObj;
    //棋盘父物体
    private GameObject Board;
    //记录目标个数
    private int goal;
    /// <summary>
    /// goal counts the waiting cells filled so far and gameovergoal counts the waiting cells
    /// CreateBoard placed; the level is won when the two are equal.
    /// </summary>
    private int gameovergoal;
    private Text levelUI;

    //UI按钮
    private GameObject BtnNext;
    private GameObject BtnPre;
    private GameObject Operation;

    private Image changeSceneImage;
    private GameObject changeScene;

    //动效事件记录
    private float PlayTime;
    /// <summary>
    /// Win cutscene clock; -1 means idle, because Update only plays the cutscene while the clock is
    /// above -0.5.
    /// </summary>
    private float CutsceneTime = -1f;
    private float ScaleTime;
    /// <summary>
    /// Level-change fade clock, set to 2.7 by Restart, Pre and Next and -1 while idle; Update fades
    /// the overlay in from 2.7 to 2, reloads the board, then fades it out from 0.7 to 0.
    /// </summary>
    private float changeSceneTime = -1f;
    private float NewWordTime;
    /// <summary>
    /// Id of the word whose description panel is showing; the panel is hidden when NewWordTime
    /// counts down past zero.
    /// </summary>
    private int NewWord;
    private GameObject NewWordObj;
    
    /// <summary>
    /// Move direction of the current turn: 0 up, 1 down, 2 left, 3 right, the same codes used as
    /// the second index of exchange.
    /// </summary>
    private int direction;

    //是否可以移动
    private bool movable = true;
    /// <summary>
    /// Compared with the squared length of a touch's movement in one frame, so a frame must move
    /// about 2 units (2*2 = 4 &gt; 3.975) for a swipe to register.
    /// </summary>
    private float minDis = 3.9750001f;


    enum TouchMoveDir
    {
        idle,
        left,
        right,
        up,
        down
    }

    /// <summary>
    /// Swipe direction chosen while the finger moves and acted on when it lifts.
    /// </summary>
    private TouchMoveDir moveDir;

    #endregion
    /// <summary>
    /// World-space centre of one cell.
    /// </summary>
    private struct APOS
    {
        public float x;
        public float y;
    }

    //1 块横前 2 块横后 3 竖上块竖下 4 竖下块竖上
    private Dictionary<int, int>[,] exchange = new Dictionary<int, int>[39,4];
    private string[] pinyin = new string[39];
    private string[] jieshao = new string[39];
    private string[] laiyuan = new string[39];
    /// <summary>
    /// Marks result word ids whose description panel has already appeared; it starts all false on
    /// each run, so each panel shows once per run.
    /// </summary>
    private bool[] IsNewWord = new bool[39];
    private struct Pos
    {
        public int i;
        public int j;
    }

    /// <summary>
    /// Cell centres cached for the raycasts, computed in Awake with the same formula CreateBoard
    /// uses to place the cells.
    /// </summary>
    private APOS[,] Positions = new APOS[height, width];

    /// <summary>
    /// Opens on the highest unlocked level, builds its board and wires up the UI; the objects found
    /// here by path stay cached in fields for Update and the move code.
    /// </summary>
    private void Awake()
    {
        // Lets touch input also register as mouse input.
        Input.simulateMouseWithTouches = true;
        Board = GameObject.Find("Board");
        //初始化位置
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // i advances along x and j along y, so Positions[i, j] is the centre of the cell
                // whose name carries (i,j).
                Positions[i, j].x = left + i * path;
                Positions[i, j].y = bottom + j * path;
            }
        }


        // 棋盘初始化
        if (PlayerPrefs.GetInt("_Level") != 0)
        {
            // GetInt returns 0 when the key has never been saved, and that case is read as level
            // 1.
            SavedLevel = PlayerPrefs.GetInt("_Level");
        }
        else
        {
            SavedLevel = 1;
        }
        level = SavedLevel;

        // Loads the word table before the board; the load blocks until the file has been read.
        ReadWordLadderTXT("WordsLadder");
        ReadLevel(level);

        //渐变显示操作说明(拖动)
        Operation = GameObject.Find("Canvas/Operation");
        // The drag hint only shows while no level beyond the first is unlocked.
        if (SavedLevel > 1)
        {
            Operation.SetActive(false);
        }
        //得到下一个上一个按钮
        BtnNext = GameObject.Find("Canvas/BtnNext");
        BtnPre = GameObject.Find("Canvas/BtnPre");
        levelUI = GameObject.Find("Canvas/Level").GetComponent<Text>();
        GetLevelUI();

        //遍历获得所有按钮
        List<string> btnNames = new List<string>();
        btnNames.Add("BtnRestart");  //重置
        btnNames.Add("BtnNext");    //下一关
        btnNames.Add("BtnPre");     // 上一关

        //添加监听
        foreach (string btnName in btnNames)
        {
            GameObject btnObj = GameObject.Find("Canvas/" + btnName);
            Button btn = btnObj.GetComponent<Button>();
            // btnObj is declared inside the loop, so each listener captures its own button and
            // OnClick can switch on that button's name.
            btn.onClick.AddListener(() =>
            {
                OnClick(btnObj);
            });
            
        }

        if (level == 1)
        {
            BtnPre.SetActive(false);
        }

        // Next stays hidden on the furthest unlocked level, so the button can never take level
        // past SavedLevel.
        if (level == SavedLevel)
        {
            BtnNext.SetActive(false);
        }

        changeScene = GameObject.Find("Canvas/changeScene");
        changeSceneImage = changeScene.GetComponent<Image>();
        // The fade overlay and the word panel start hidden; Restart, Pre, Next and collision
        // switch them on.
        changeScene.SetActive(false);

        NewWordObj = GameObject.Find("Canvas/Word");
        NewWordObj.SetActive(false);
    }

    //UI按钮控制
    void OnClick(GameObject btnObj)
    {
        // Dispatches on the GameObject names registered in Awake, so a renamed button falls
        // through to the default case.
        switch (btnObj.name)
        {
            case "BtnRestart":
                Restart();
                break;
           case "BtnNext":
                Next();
                break;
            case "BtnPre":
                Pre();
                break;
            default:
                Debug.Log("none");
                break;
        }
    }
    
    //棋盘初始化函数
    //第几关
    void ReadLevel(int level)
    {
        // Levels above maxLevel return before any board is built.
        if (level > maxLevel)
        {
            return;
        }
        switch (level)
        {
            case 1:
                // Each inner row is one screen column counted from the left, and its entries run
                // from bottom to top, since board[i, j] is placed at x index i and y index j. -100
                // leaves no cell, 0 makes an empty cell, a negative value makes a waiting cell and
                // a positive value makes a block, and the value names the sprite. In level 1,
                // block 1 at (1,2) goes right into empty (2,2), then into waiting -1 at (3,2),
                // which it fills because 1 + -1 = 0.
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {-100,-100, 1,-100,-100},
                                    {-100,-100, 0,-100,-100},
                                    {-100,-100,-1,-100,-100},
                                    {-100,-100,-100,-100,-100} };
                break;
            case 2:
                board = new int[,]{ {-100,-100, 1,-100,-100},
                                    {-100,-100, 0,-100,-100},
                                    {-100,-100, 0,-2,-100},
                                    {-100,-100, 0,-100,-100},
                                    {-100,-100, 1,-100,-100} };
                break;
            case 3:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {-100,-2, 0,-2,-100},
                                    {-100, 1, 1, 1,-100},
                                    {-100,-100, 1,-100,-100},
                                    {-100,-100,-100,-100,-100} };
                break;
            case 4:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {-100,-100, 1,-100,-100},
                                    {-100, 0, 1, -3,-100},
                                    {-100,-100, 1,-100,-100},
                                    {-100,-100,-100,-100,-100} };break;
            case 5:
               board = new int[,]{ {-100,-100,-100,-100,-100},
                                   {-100,-2, 0, 1,-100},
                                   {-100, 1, -3, 1,-100},
                                   {-100, 1, 0, 1,-100},
                                   {-100,-100,-100,-100,-100} };
                break;
            case 6:
                board = new int[,]{ {-100,-100, 1,-100,-100},
                                    {-100, 2, 0, -3,-100},
                                    {-100, 1, 2, -3,-100},
                                    {-100, 2, 0, -3,-100},
                                    {-100,-100, 1,-100,-100} };
                break;
            case 7:
                board = new int[,]{ {-100,-100, 1,-100,-100},
                                    { 1, -2, 1, -3,-100},
                                    { 1, 1, 1, 1, 1},
                                    {-100, -3, 1, -2,-100},
                                    {-100,-100, 1,-100,-100} };
                break;
            case 8:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {-100, 0,-100,-100,-100},
                                    {-100, 1, 15, -2,-100},
                                    {-16, 15, 1,-100,-100},
                                    {-100,-100, 0,-100,-100} };
                break;
            case 9:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {-100, 15, 0, -17,-100},
                                    {-100, 1, 15, 15,-100},
                                    {-100, -3, 1, 1,-100},
                                    {-100,-100,-100,-100,-100} };
                break;
            case 10:
                board = new int[,]{ {-16, 15, 15,-100,-100},
                                    { 15, 15, -3,-100,-100},
                                    {-17, 1, 1, 2,-100},
                                    { 15, 15, -3,-100,-100},
                                    {-16, 15, 2,-100,-100} };
                break;
            case 11:
                board = new int[,]{ {-100,-100,-100, 0,-100},
                                    { 1, 15, 1, 15,-100},
                                    { 15, -3, -17, 1,-100},
                                    { 1, -17, -3, 15,-100},
                                    { 15, 1, 15, 1,-100} };
                break;
            case 12:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {-100, 22, 0, -25,-100},
                                    {-100, 22, 22, 22,-100},
                                    {-100, -26, 0, 22,-100},
                                    {-100,-100, 22,-100,-100}};
                break;
            case 13:
                board = new int[,]{ {-100,-100, 15,-100,-100},
                                    {-100, 22, 0, 22,-100},
                                    {-100, -18, -27, 15,-100},
                                    {-100, 22, 0, 22,-100},
                                    {-100,-100, 15,-100,-100}};
                break;
            case 14:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {22, 22, 22, 22, 22},
                                    {-100, -27, 0, -19,-100},
                                    { 15, 15, 15, 15, 15},
                                    {-100,-100,-100,-100,-100}};
                break;
            case 15:
                board = new int[,]{ {-100,-100, -6,-100,-100},
                                    {-100,-100, 0,-100,-100},
                                    { 22, 1, 0, 1, 22},
                                    {-100,-100, 0,-100,-100},
                                    {-100,-100, -4,-100,-100}};
                break;
            case 16:
                board = new int[,]{ { 0,-100,-100,-100, -8},
                                    { 1, 0, 0,-100, 22},
                                    {22,-100, 34,-100, 15},
                                    { 1,-100, 0, 0, 22},
                                    {-20,-100,-100,-100, 0}};
                break;
            case 17:
                board = new int[,]{ {-100,-100,-100,-100,-100},
                                    {22, 22, 0, -29,-28},
                                    {22,-100, 0,-100, 0},
                                    { 0,-100, 0,-100, 34},
                                    {-100,-29, 0, 34, 34}};
                break;
            case 18:
                board = new int[,]{ { 34, 0, 22,-100,-31},
                                    { 0,-100, 0,-100, 22},
                                    { 34,-33, 22, 22, 22},
                                    { 0,-100, 0,-100, 22},
                                    { 34, 0, 22,-100,-31}};
                break;
            case 19:
                board = new int[,]{ {-29,-100,-100,-100, -4},
                                    { 0, 34,-100, 1, 22},
                                    {-100, 0, 22, 22,-100},
                                    { 0, 34,-100, 1, 22},
                                    {-29,-100,-100,-100, -4}};
                break;
            case 20:
                board = new int[,]{ { -8, 2, 22, 23, -27},
                                    { 22, 1, -6, 23, 1},
                                    { -9, 22, 1, 22, 22},
                                    { 22, 23, -6, 1,23},
                                    { -5, 22, 22, 22,-27}};
                break;

        }
        // Every case above replaces board before CreateBoard reads it.
        CreateBoard();
    }
    //棋盘初始化
    private void CreateBoard()
    {
        // DestroyImmediate removes the old board and all its cells now; with a deferred Destroy
        // they would remain until the frame ends, and the Find calls below could pick up old
        // objects that share the new names.
        DestroyImmediate(GameObject.Find("Board"));

        Object boardObj = Instantiate(Resources.Load("Prefabs/Board"), new Vector2(0, 0), Quaternion.identity);
        boardObj.name = "Board";
        Board = GameObject.Find("Board");

        //用预制体画棋盘
        goal = 0;
        // Reset with every board, which also ends the win condition left over from the previous
        // level.
        gameovergoal = 0;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                if (board[i, j] == -100)
                {
                    continue;
                } 
                Object obj;
                if (board[i, j] == 0)
                {
                    // Each cell's name carries its kind and coordinates; GetPos parses them back
                    // and Find looks cells up by them, so names must stay unique and keep this
                    // form.
                    obj = Instantiate(Resources.Load("Prefabs/empty"), new Vector2(left + i * path, bottom + j * path), Quaternion.identity);
                    obj.name = "empty(" + i + "," + j + ")";
                    
                }
                else if (board[i, j] < 0)
                {
                    obj = Instantiate(Resources.Load("Prefabs/waiting"), new Vector2(left + i * path, bottom + j * path), Quaternion.identity);
                    obj.name = "waiting(" + i + "," + j + ")";

                    GameObject word = GameObject.Find(obj.name + "/word");//字体
                    // The waiting sprite is named after the negative value, and GetID parses that
                    // name, so a waiting cell built from -3 reports id -3.
                    Sprite sprite = Resources.Load<Sprite>("字体空/"+board[i, j]);
                    word.GetComponent<SpriteRenderer>().sprite = sprite;

                    // Only waiting cells count towards the target.
                    gameovergoal++;
                }else
                {
                    obj = Instantiate(Resources.Load("Prefabs/block"), new Vector2(left + i * path, bottom + j * path), Quaternion.identity);
                    obj.name = "block(" + i + "," + j + ")";

                    GameObject word = GameObject.Find(obj.name + "/word");
                    // Block sprites are named after the positive value, which becomes the block's
                    // id for the exchange table.
                    Sprite sprite = Resources.Load<Sprite>("字体/" + board[i, j]);
                    word.GetComponent<SpriteRenderer>().sprite = sprite;
                }

                // Parenting every cell to Board lets CreateBoard remove a whole level by
                // destroying that one object.
                GameObject.Find(obj.name).transform.parent = Board.transform;

            }
        }

    }
    // Update is called once per frame
    void Update()
    {
        //操作说明
        if (Operation.activeSelf)
        {
            // Slides the hint right, closing a share of the gap to x = 125 each frame; the step
            // shrinks as x nears 125, so x eventually passes 100 and wraps to -100, which repeats
            // the swipe. From -100 with a 0.02 s frame the first step is 225*0.02 = 4.5.
            float x = Operation.transform.localPosition.x, y = Operation.transform.localPosition.y;
            
            if (x > 100)
            {
                x = -100;
            }
            Operation.transform.localPosition = new Vector3(x + (125-x) * Time.deltaTime, y);
        }

        // Runs while the level is complete and the cutscene clock is active; for the first half
        // second after the clock is set to 1.5, Update returns here, so nothing else animates and
        // input is ignored.
        if (gameovergoal==goal && CutsceneTime > -0.5f)
        {
            WinCutscenes();
            //关卡完成动画
            if (CutsceneTime > 1)
            {
                return;
            }
        }

        //页面切换渐中
        if (changeSceneTime > 2)
        {
            // Fade-in phase: alpha rises by 1/0.7 per second and reaches about full opacity as the
            // clock drops from 2.7 to 2, and the return keeps the old board frozen under the
            // overlay.
            changeSceneTime -= Time.deltaTime;
            float a = changeSceneImage.color.a,b = changeSceneImage.color.b ,r = changeSceneImage.color.r ,g = changeSceneImage.color.g ;
            changeSceneImage.color = new Color(r, g, b, a + (1 / 0.7f) * Time.deltaTime);
            return;
        }

        //新词释义
        if (NewWordTime > 0)
        {
            // The word panel stays up for NewWordTime seconds, counted only in frames that reach
            // this point, so time spent in the fade-in or the cutscene hold does not count.
            NewWordTime -= Time.deltaTime;
            if (NewWordTime < 0)
            {
                NewWordObj.SetActive(false);
            }
        }

        ///页面切换
        if (changeSceneTime > 1)
        {
            // Runs once, on the first frame after the fade-in: the clock jumps to 0.7, the board
            // for the already changed level is rebuilt while the screen is covered, and the
            // buttons are matched to the new level.
            changeSceneTime = 0.7f;
            ReadLevel(level);
            GetLevelUI();
            if (level == SavedLevel)
            {
                BtnNext.SetActive(false);
            }else
            {
                BtnNext.SetActive(true);
            }
            if (level == 1)
            {
                BtnPre.SetActive(false);
            }
            else
            {
                BtnPre.SetActive(true);
            }
        }
        //页面切换消
        if (changeSceneTime > 0)
        {
            // Fade-out phase: alpha falls at the same rate for the remaining 0.7 seconds, and
            // input stays blocked until it ends.
            changeSceneTime -= Time.deltaTime;
            float a = changeSceneImage.color.a, b = changeSceneImage.color.b, r = changeSceneImage.color.r, g = changeSceneImage.color.g;
            changeSceneImage.color = new Color(r, g, b, a - (1 / 0.7f) * Time.deltaTime);
            return;
        }else
        {
            // Once the clock is at or below zero, the overlay is switched off so it no longer
            // covers the board.
            if (changeScene.activeSelf)
            {
                changeScene.SetActive(false);
            }
        }



        //目标字体放大动画
        if (ScaleTime > 0&&ScaleObjs.Count>0)
        {
            // Pop animation for exchanged cells: scale grows by 2 per second for the first 0.05 s
            // of the 0.1 s set after a move, shrinks for the rest, and is then set to exactly 0.53
            // so frame-time differences do not build up.
            if (ScaleTime > 0.05f)
            {
                foreach (var obj in ScaleObjs)
                {
                    float x = obj.transform.localScale.x, y = obj.transform.localScale.y;
                    obj.transform.localScale = new Vector3(x + 2 * Time.deltaTime, y + 2 * Time.deltaTime);
                }
            }else
            {
                foreach (var obj in ScaleObjs)
                {
                    float x = obj.transform.localScale.x, y = obj.transform.localScale.y;
                    obj.transform.localScale = new Vector3(x - 2 * Time.deltaTime, y - 2 * Time.deltaTime);
                }
            }
            ScaleTime -= Time.deltaTime;
            if (ScaleTime < 0)
            {
                foreach (var obj in ScaleObjs)
                {
                    // Undoes the +100 sortingOrder that collision gave these cells to lift them
                    // above their neighbours during the pop.
                    obj.transform.localScale = new Vector3(0.53f, 0.53f);
                    foreach (var thisSpriteRenderer in obj.GetComponentsInChildren<SpriteRenderer>())
                    {
                        thisSpriteRenderer.sortingOrder -= 100;
                    }
                }
            }
            // Returning here makes the next move wait until the pop ends.
            return;
        }


        //判定动作
        if (PlayTime>0)
        {
                    //颜色变化
            if (IncorrectObjs.Count > 0 && MoveObjs.Count == 0)
            {
                // Only when no block moved: green and blue fall at 175/52.5 ≈ 3.33 per second for
                // the first 0.09 s of the 0.15 s turn and rise back during the last 0.06 s,
                // tinting the refused cells red; the reset below restores white.
                if (PlayTime > 0.06f)
                {

                    foreach (var obj in IncorrectObjs)
                    {
                        float obj_g = obj.color.g, obj_b = obj.color.b;
                        obj.color = new Color(obj.color.r, obj_g - (175 / 52.5f) * Time.deltaTime, obj_b - (175 / 52.5f) * Time.deltaTime);
                    }
                }
                else
                {
                    foreach (var obj in IncorrectObjs)
                    {
                        float obj_g = obj.color.g, obj_b = obj.color.b;
                        obj.color = new Color(obj.color.r, obj_g + (175 / 52.5f) * Time.deltaTime, obj_b + (175 / 52.5f) * Time.deltaTime);
                    }
                }
            }
            
            //移动棋子动画
            if (MoveObjs.Count > 0)
            {
                
                // Offsets for one cell in the turn's direction; up and down change y, left and
                // right change x.
                float xx = 0, yy = 0;
                switch (direction)
                {
                    case 0://上
                        yy = 1 * path;
                        break;
                    case 1:
                        yy = -1 * path;
                        break;
                    case 2:
                        xx = -1 * path;
                        break;
                    case 3:
                        xx = 1 * path;
                        break;
                }
                for (int i = 0; i < MoveObjs.Count; i++)
                {
                    float wi = MoveWord[i].transform.localPosition.x;
                    float wj = MoveWord[i].transform.localPosition.y;

                    // The word sprite slides at path/0.08 per second. Its final position does not
                    // come from this slide: collision sets it to the cell centre or destroys it.
                    MoveWord[i].transform.localPosition = new Vector3(wi + (xx / 0.08f) * Time.deltaTime, wj + (yy / 0.08f) * Time.deltaTime);
                }
            }
            PlayTime -= Time.deltaTime;

            //复位
            if (PlayTime < 0)
            {
                if (IncorrectObjs.Count > 0)
                {
                    foreach (var obj in IncorrectObjs)
                    {
                        obj.color = new Color(1, 1, 1);
                    }
                }
                
                // Outcomes are applied in the order FindMoveObjs recorded them, front block first.
                // A front block that enters an empty cell has its own cell renamed empty, so a
                // block that follows it then finds an empty cell and moves its word in; a rear
                // block handled first would still see a block there.
                for (int i = 0; i < MoveObjs.Count; i++)
                {
                    choice = MoveObjs[i];
                    choicePos = GetPos(choice);
                    collision(StaticObj[i]);
                }
                // Starts the pop for any cells collision added to ScaleObjs; when there are none,
                // the pop branch is skipped.
                ScaleTime = 0.1f;
            }
            return;
        }

        //判胜
        if (gameovergoal == goal)
        {
            // Only reached when no animation or fade is running and after the cutscene's first
            // half second.
            Win();
        }

        // Input is read only on idle frames, which keeps allMove from replacing the lists while a
        // turn is animating.
        Keyboard();
        Finger();
    }

    /// <summary>
    /// W, S, A and D map to direction codes 0 to 3; Space restarts through the same fade as a level
    /// change.
    /// </summary>
    private void Keyboard()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            allMove(0);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {

            allMove(1);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {

            allMove(2);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {

            allMove(3);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Restart();
        }
    }

    /// <summary>
    /// A touch records one direction on its first Moved frame past the threshold and clears
    /// movable, so later movement of the same touch is ignored; the move runs when that touch ends,
    /// and only touch index 0 is read.
    /// </summary>
    private void Finger()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved && movable)
            {
                if (Input.GetTouch(0).deltaPosition.sqrMagnitude > minDis)
                {
                    Vector2 movedir = Input.GetTouch(0).deltaPosition;
                    // When |x| equals |y|, neither test is true and moveDir keeps its previous
                    // value.
                    if (Mathf.Abs(movedir.x) > Mathf.Abs(movedir.y))
                        moveDir = movedir.x > 0 ? TouchMoveDir.right : TouchMoveDir.left;
                    if (Mathf.Abs(movedir.y) > Mathf.Abs(movedir.x))
                        moveDir = movedir.y > 0 ? TouchMoveDir.up : TouchMoveDir.down;
                    movable = false;
                }
            }
        }
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // movable is false only if a direction was recorded, so a tap without a swipe does
                // nothing.
                if (!movable)
                {
                    movable = true;
                    if (moveDir == TouchMoveDir.right)
                        allMove(3);
                    if (moveDir == TouchMoveDir.left)
                        allMove(2);
                    if (moveDir == TouchMoveDir.up)
                        allMove(0);
                    if (moveDir == TouchMoveDir.down)
                        allMove(1);
                }
            }
        }
    }
    //重置
    void Restart()
    {
        // Keeps level unchanged, so the reload in Update rebuilds the same board from its layout.
        changeSceneTime = 2.7f;
        changeScene.SetActive(true);
    }

    //按方向依次遍历棋盘
    void allMove(int fangxiang)
    {
        // Resets the turn's lists and starts a 0.15 s turn on every press, even when nothing can
        // move, so a refused move still flashes the blocked cells.
        direction = fangxiang;
        AllObjs = new List<Transform>();
        MoveObjs = new List<GameObject>();
        StaticObj = new List<GameObject>();
        IncorrectObjs = new List<SpriteRenderer>();
        MoveWord = new List<Transform>();
        ScaleObjs = new List<GameObject>();

        PlayTime = 0.15f;

        switch (fangxiang)
        {
            case 0:
                //上
                for (int i = 0; i < height; i++)
                {
                    // Up scan: each column is read from one row below the top edge downwards, so
                    // the block nearest the moving edge is judged first and a block behind it can
                    // see that it already moves and follow it.
                    for (int j = width - 2; j >= 0; j--)
                    {
                        // Reads whichever cell's collider the ray from this cell centre reports.
                        RaycastHit2D hit = Physics2D.Raycast(new Vector2(Positions[i, j].x, Positions[i, j].y), Vector2.down);
                        if (hit.collider && hit.collider.name.Contains("block"))
                        {
                            //如果这个 block是目标
                            choice = GameObject.Find(hit.collider.name);
                            choicePos = GetPos(choice);

                            // The neighbour one cell in the move direction; when there is no
                            // collider there, the block stays put.
                            RaycastHit2D hit2 = Physics2D.Raycast(new Vector2(Positions[i, j + 1].x, Positions[i, j + 1].y), Vector2.down);
                            if (hit2.collider)
                            {
                                FindMoveObjs(hit2.collider);
                            }
                        }
                    }
                }
                break;
            case 1:
                //下
                for (int i = 0; i < height; i++)
                {
                    // Down scan: each column is read from the row above the bottom edge upwards,
                    // and each block is compared with the cell below it.
                    for (int j = 1; j < width; j++)
                    {
                        RaycastHit2D hit = Physics2D.Raycast(new Vector2(Positions[i, j].x, Positions[i, j].y), Vector2.down);
                        if (hit.collider && hit.collider.name.Contains("block"))
                        {
                            //如果这个 block是目标
                            choice = GameObject.Find(hit.collider.name);
                            choicePos = GetPos(choice);

                            RaycastHit2D hit2 = Physics2D.Raycast(new Vector2(Positions[i, j - 1].x, Positions[i, j - 1].y), Vector2.down);
                            if (hit2.collider)
                            {
                                FindMoveObjs(hit2.collider);
                            }
                        }
                    }
                }
                break;
            case 2:
                //左
                for (int i = 1; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        // Left scan: columns are read from the second one rightwards, and each
                        // block is compared with the cell to its left.
                        RaycastHit2D hit = Physics2D.Raycast(new Vector2(Positions[i, j].x, Positions[i, j].y), Vector2.down);
                        if (hit.collider && hit.collider.name.Contains("block"))
                        {
                            //如果这个 block是目标
                            choice = GameObject.Find(hit.collider.name);
                            choicePos = GetPos(choice);

                            RaycastHit2D hit2 = Physics2D.Raycast(new Vector2(Positions[i - 1, j].x, Positions[i - 1, j].y), Vector2.down);
                            if (hit2.collider)
                            {
                                FindMoveObjs(hit2.collider);
                            }
                        }
                    }
                }
                break;
            case 3:
                //右
                for (int i = height - 2; i >= 0; i--)
                {
                    // Right scan: columns are read from the second-to-last one leftwards, and each
                    // block is compared with the cell to its right.
                    for (int j = 0; j < width; j++)
                    {
                        RaycastHit2D hit = Physics2D.Raycast(new Vector2(Positions[i, j].x, Positions[i, j].y), Vector2.down);
                        if (hit.collider && hit.collider.name.Contains("block"))
                        {
                            //如果这个 block是目标
                            choice = GameObject.Find(hit.collider.name);
                            choicePos = GetPos(choice);

                            RaycastHit2D hit2 = Physics2D.Raycast(new Vector2(Positions[i + 1, j].x, Positions[i + 1, j].y), Vector2.down);
                            if (hit2.collider)
                            {
                                FindMoveObjs(hit2.collider);
                            }
                        }
                    }
                }
                break;
        }
    }

    //寻找可以移动的物体
    private void FindMoveObjs(Collider2D toCollider)
    {
        // A block is recorded at most once per turn.
        if (MoveObjs.Contains(choice))   //如果已经有确定可以移动的就不需要判断了
        {
            return;
        }
        // Finished cells act as walls that blocks never enter or combine with; this check must
        // come before GetPos, which cannot parse a finishedN name.
        if (toCollider.name.Contains("finished"))      //移动过来的是  已经做完的物体
        {
            return;
        }
        else
        {
            GameObject toBlock = GameObject.Find(toCollider.name);
            // Rejects a hit that is more than one cell away from the block (Manhattan distance
            // above 1).
            Pos toBlockPos = GetPos(toBlock);
            //判断距离隔一个不连续的格子不算
            if (Math.Abs(toBlockPos.i - choicePos.i) + Math.Abs(toBlockPos.j - choicePos.j) > 1)
            {
                return;
            }
            //判断同一个物体
            if(choice == toBlock)
            {
                return;
            }
            //有碰上块
            if (toBlock.name.Contains("block"))
            {
                //判断兑换方向
                int dir;
                // Direction from the block to the cell it runs into, using allMove's codes: 0 when
                // that cell is above, 1 when it is below, 2 when it is to the left, otherwise 3.
                if (toBlockPos.i == choicePos.i && toBlockPos.j > choicePos.j)
                {
                    dir = 0;
                }
                else if (toBlockPos.i == choicePos.i && toBlockPos.j < choicePos.j)
                {
                    dir = 1;
                }
                else if (toBlockPos.i < choicePos.i && toBlockPos.j == choicePos.j)
                {
                    dir = 2;
                }
                else
                {
                    
                    dir = 3;
                }

                int id1 = GetID(choice);
                int id2 = GetID(toBlock);
                //该物体可以兑换
                if (exchange[id1,dir] != null && exchange[id1,dir].ContainsKey(id2))
                {
                    // An exchange is listed for this pair in this direction: the block moves, and
                    // collision will replace the other word.
                    MoveObjs.Add(choice);
                    MoveWord.Add(GameObject.Find(choice.name + "/word").GetComponent<Transform>());
                    StaticObj.Add(toBlock);
                }//上个物体是可以移动的
                else if (MoveObjs.Contains(toBlock))
                {
                    // No exchange, but the block ahead is already recorded as moving, so this
                    // block follows it into the cell it leaves.
                    MoveObjs.Add(choice);
                    MoveWord.Add(GameObject.Find(choice.name + "/word").GetComponent<Transform>());
                    StaticObj.Add(toBlock);
                }//不能兑换
                else
                {
                    // Refused: the neighbour's word background is queued for the red flash.
                    IncorrectObjs.Add(GameObject.Find(toBlock.name + "/word/BG").GetComponent<SpriteRenderer>());
                }
            }
            //碰到空地
            if (toBlock.name.Contains("empty"))
            {
                // Empty cells always accept the block.
                MoveObjs.Add(choice);
                MoveWord.Add(GameObject.Find(choice.name + "/word").GetComponent<Transform>());
                StaticObj.Add(toBlock);
            }
            //碰到 待完成
            if (toBlock.name.Contains("waiting"))
            {
                int id1 = GetID(choice);
                int id2 = GetID(toBlock);
                // A waiting cell only accepts the block whose id is its negative, such as 4 into
                // -4.
                if (id1 + id2 == 0)
                {
                    MoveObjs.Add(choice);
                    MoveWord.Add(GameObject.Find(choice.name + "/word").GetComponent<Transform>());
                    StaticObj.Add(toBlock);
                }
                else
                {
                    // Wrong block for this waiting cell: its background flashes instead.
                    IncorrectObjs.Add(GameObject.Find(toBlock.name+"/BG").GetComponent<SpriteRenderer>());
                }
            }
        }
    }
    //互动方法
    private void collision(GameObject toBlock)
    {
        //如果碰到的是已经完成的物体就跳过
        if (toBlock.name.Contains("finished"))
        {
            // Finished cells are walls here too, and returning first keeps GetPos away from a name
            // that has no coordinates.
            return;
        }

        // Applies one recorded outcome using choice and choicePos, which Update set for this pair;
        // the position is read before any rename below.
        Pos toBlockPos = GetPos(toBlock);
        //碰到 图块
        if (toBlock.name.Contains("block"))
        {
            //判断兑换方向
            int dir;
            if (toBlockPos.i == choicePos.i && toBlockPos.j > choicePos.j)
            {
                dir = 0;
            }
            else if (toBlockPos.i == choicePos.i && toBlockPos.j < choicePos.j)
            {
                dir = 1;
            }
            else if (toBlockPos.i < choicePos.i && toBlockPos.j == choicePos.j)
            {
                dir = 2;
            }
            else
            {

                dir = 3;
            }

            int id1 = GetID(choice);
            int id2 = GetID(toBlock);
            //可以兑换
            if (exchange[id1, dir] != null && exchange[id1,dir].ContainsKey(id2))
            {
                // The block being run into takes the result word's sprite, so its id becomes the
                // result id.
                GameObject.Find(toBlock.name + "/word").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("字体/" + exchange[id1, dir][id2]);
                // The first time a result appears in the run, the panel shows its sprite and the
                // PinYin, From and JieShao texts from the CSV for 4 seconds.
                if (!IsNewWord[exchange[id1, dir][id2]])
                {
                    NewWord = exchange[id1, dir][id2];
                    NewWordTime = 4;
                    NewWordObj.SetActive(true);
                    IsNewWord[NewWord] = true;
                    NewWordObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("字体/" + exchange[id1, dir][id2]);
                    GameObject.Find("Canvas/Word/PinYin").GetComponent<Text>().text = pinyin[NewWord];
                    GameObject.Find("Canvas/Word/From").GetComponent<Text>().text = laiyuan[NewWord];
                    GameObject.Find("Canvas/Word/JieShao").GetComponent<Text>().text = jieshao[NewWord];
                }

                // Lifted by 100 in sortingOrder for the pop; Update lowers it again when the pop
                // ends.
                ScaleObjs.Add(toBlock);
                foreach (var thisSpriteRenderer in GameObject.Find(toBlock.name).GetComponentsInChildren<SpriteRenderer>())
                {
                    thisSpriteRenderer.sortingOrder+=100;
                }
                // The moving block's word is consumed and its cell becomes empty, while the cell
                // object itself stays.
                Destroy(GameObject.Find(choice.name + "/word"));
                choice.name = "empty(" + choicePos.i + "," + choicePos.j + ")";
            }
        }

        //碰到 空地
        if (toBlock.name.Contains("empty"))
        {

            // The word sprite changes parent to the empty cell, and the two cells then swap kinds
            // by name while each keeps its coordinates.
            GameObject choiceWord = GameObject.Find(choice.name + "/word");

            choiceWord.transform.parent = toBlock.transform;
            choiceWord.GetComponent<Transform>().localPosition = new Vector3(0, 0);

            toBlock.name = "block(" + toBlockPos.i + "," + toBlockPos.j + ")";
            choice.name = "empty(" + choicePos.i + "," + choicePos.j + ")";
        }

        //碰到 待完成块
        if (toBlock.name.Contains("waiting"))
        {
            int id1 = GetID(choice);
            int id2 = GetID(toBlock);
            // Same match rule as in FindMoveObjs; filling recolours the background and removes the
            // moving block's word.
            if (id1 + id2 == 0)
            {
                SpriteRenderer sr = GameObject.Find(toBlock.name + "/BG").GetComponent<SpriteRenderer>();

                sr.color = new Color(117/255f,168 / 255f, 159 / 255f);
                // The new name, finished plus the count so far, is unique within the level and
                // carries no coordinates, so later moves treat the cell as a wall.
                toBlock.name = "finished" + goal;
                foreach (var thisSpriteRenderer in GameObject.Find(toBlock.name).GetComponentsInChildren<SpriteRenderer>())
                {
                    if (thisSpriteRenderer.name.Contains("finished"))
                        continue;
                    thisSpriteRenderer.sortingOrder += 100;
                }
                Destroy(GameObject.Find(choice.name + "/word"));
                choice.name = "empty(" + choicePos.i + "," + choicePos.j + ")";
                // Counted after the rename; when it reaches gameovergoal, the level is complete.
                goal++;
                if (goal == gameovergoal)
                {
                    // For the last waiting cell, the cell is lifted a further 100, the cutscene
                    // clock starts at 1.5 and every finished cell is collected for the zoom.
                    FinalObj = GameObject.Find(toBlock.name).GetComponent<Transform>();
                    foreach (var thisSpriteRenderer in GameObject.Find(toBlock.name).GetComponentsInChildren<SpriteRenderer>())
                    {
                        thisSpriteRenderer.sortingOrder += 100;
                    }
                    CutsceneTime = 1.5f;
                    AllObjs = new List<Transform>();
                    getAllObjs();
                }
            }
        }
    }
    //遍历物体数组
    private void getAllObjs()
    {
        // Finds every finished cell by raycasting each grid centre, sets its first SpriteRenderer
        // to sortingOrder 100 and adds its transform to AllObjs for WinCutscenes.
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(Positions[i, j].x, Positions[i, j].y), Vector2.down);
                if (hit.collider&& hit.collider.name.Contains("finished"))
                {
                    GameObject.Find(hit.collider.name).GetComponentInChildren<SpriteRenderer>().sortingOrder = 100;
                    AllObjs.Add(GameObject.Find(hit.collider.name).GetComponent<Transform>());
                }
            }
        }
    }
    //胜利动画震，
    private void WinCutscenes()
    {
        // Scales every finished cell toward 0.8 by dividing the remaining gap by the remaining
        // time, so the scale comes close to 0.8 as the clock nears zero. From 0.53 with 1.5 s left
        // and a 0.02 s frame, the step is 0.27/1.5*0.02 = 0.0036.
        float dx = 0.8f, dy = 0.8f;

        if (CutsceneTime > 0)
        {
            foreach (var obj in AllObjs)
            {
                float x = obj.localScale.x, y = obj.localScale.y;
                obj.localScale = new Vector3(x + (dx - x) / CutsceneTime * Time.deltaTime, y + (dy - y) / CutsceneTime * Time.deltaTime);
            }
        }
        // After the scaling ends the clock keeps falling; once it is below -0.5, Update stops
        // calling this.
        CutsceneTime -= Time.deltaTime;

    }
    //判胜
    private void Win()
    {
        // On the last level a finished board stays as it is: nothing is unlocked and no level
        // change starts.
        if (level == maxLevel)
        {
            return;
        }
        // Restarts the cutscene clock, which holds Update for half a second before the fade toward
        // the next level begins.
        CutsceneTime = 1.5f;

        //取消操作说明
        if (SavedLevel == 1)
        {
            Operation.SetActive(false);
        }
        // A level is unlocked only when the level just won is the furthest unlocked one; replaying
        // an earlier level leaves SavedLevel as it is.
        if (level == SavedLevel)
        {
            SavedLevel++;
        }
            // Next changes level at once, while Update rebuilds the board mid-fade; that ReadLevel
            // call also resets the goal counters, so Win stops firing.
            Next();
        //存储
        PlayerPrefs.SetInt("_Level", SavedLevel);
    }

    //切换关卡
    //上一关
    private void Pre()
    {
        // Only the level number changes here; Update rebuilds the board once the overlay has faded
        // in.
        level--;
        changeSceneTime = 2.7f;
        changeScene.SetActive(true);
    }
    //下一关
    private void Next()
    {
        // Same transition as Pre, one level up.
        level++;
        changeSceneTime = 2.7f;
        changeScene.SetActive(true);
    }

    //拿到物体的序号
    private int GetID(GameObject obj)
    {
        // A cell's id is its word sprite's name parsed as an integer, positive for blocks and
        // negative for waiting cells, so the cell must still have a word child.
        string name = GameObject.Find(obj.name + "/word").GetComponent<SpriteRenderer>().sprite.name;
        return Int32.Parse(name);
    }

    private void ReadWordLadderTXT(string TXTPath)
    {

        // Builds the exchange table and the word texts from a CSV in StreamingAssets.
        string path = Application.streamingAssetsPath + "/" + TXTPath + ".csv";

       WWW www = new WWW(path);

        // Waits in a loop until the request finishes, so Awake does not return until the file has
        // been read.
        while (!www.isDone){}

        // Rows are split on carriage returns and rows 0 and 1 are skipped; row i fills the arrays
        // at index i - 1, so row 2 describes id 1.
        string[] arrs = www.text.Split('\r');
        string[][] txts = new string[arrs.Length][];
        for (int i = 2; i < arrs.Length; i++)
        {
            txts[i] = arrs[i].Split(',');

            // Columns 1 to 8 hold four pairs, one for each direction (j-1)/2; each pair is a
            // |-separated list of ids met and a list of result ids in the same order, and an empty
            // first cell leaves that direction null. Cells 3|5 and 7|9 in columns 1 and 2 give
            // exchange[id, 0] = {3: 7, 5: 9}.
            for (int j = 1; j < 9; j += 2)
            {
                string s = txts[i][j];
                if (s == string.Empty)
                {
                    continue;
                }
                string[] ss = s.Split('|');
                int[] xuhao = Array.ConvertAll(ss, int.Parse);

                s = txts[i][j + 1];
                ss = s.Split('|');
                int[] daan = Array.ConvertAll(ss, int.Parse);

                // Dictionary.Add throws if one cell lists the same id twice.
                exchange[i - 1, (j-1)/2] = new Dictionary<int, int>();
                for (int k = 0; k < daan.Length; k++)
                {
                    exchange[i - 1, (j - 1)/2].Add(xuhao[k], daan[k]);
                }
                }

            // Column 9 is shown in the PinYin text and column 10 in the From text.
            pinyin[i - 1] = txts[i][9];
            laiyuan[i - 1] = txts[i][10];
            // The JieShao text is every column from 11 on, joined without the commas that split
            // it.
            for (int j = 11; j < txts[i].Length; j++)
            {
                jieshao[i - 1] += txts[i][j];
            }

        }
    }


    //拿到物体的位置
    private Pos GetPos(GameObject obj)
    {
        // Reads i and j from a name like block(1,2), which splits on '(' ',' ')' into block, 1, 2
        // and an empty end.
        Pos pos = new Pos();
        string[] nameParts = obj.name.Split('(', ',', ')');
        pos.i = Int32.Parse(nameParts[1]);
        pos.j = Int32.Parse(nameParts[2]);
        return pos;
    }
    //关卡数字的中文版
    private void GetLevelUI()
    {
        // Writes the level as Chinese numerals digit by digit from the right, adding 拾 before each
        // digit above the units. For 12, 2 gives 贰, then 拾贰, then 1 gives 壹拾贰; for 20, the units
        // digit adds nothing, which gives 贰拾.
        int n = level;
        levelUI.text = string.Empty;
        string s = string.Empty;
        while (n > 0)
        {
            switch (n % 10)
            {
                case 1:
                    s = "壹";
                    break;
                case 2:
                    s = "贰";
                    break;
                case 3:
                    s = "叁";
                    break;
                case 4:
                    s = "肆";
                    break;
                case 5:
                    s = "伍";
                    break;
                case 6:
                    s = "陆";
                    break;
                case 7:
                    s = "柒";
                    break;
                case 8:
                    s = "捌";
                    break;
                case 9:
                    s = "玖";
                    break;
            }
            levelUI.text = s + levelUI.text;
            n /= 10;
            if (n <= 0)
            {
                break;
            }
            else
            {
                levelUI.text = "拾" + levelUI.text;
            }
        }


    }

}
