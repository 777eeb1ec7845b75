/*
 * Runs a one-player round: it spawns the player from a prefab, raises the difficulty at fixed
 * score values, and handles death with a one-time save-me offer followed by the game-over panel.
 * addScore drives the progression, and each threshold uses exact equality. A public static playing
 * flag gates scoring and is cleared on death or game over. The barrier panel is enabled at 7
 * points and rotated by repeating timers set up in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class PlayingSceneController : MonoBehaviour
{

    private int score = 0;

    private int best = 0;

    public Transform barrierPanel;

    private ScoreBarInterface scorePart;

    public Transform playerPrefab;

    public SaveMeMenuController saveMeMenu;

    [System.NonSerialized]
    public StickmanArcherCharacter player = null;

    /// <summary>
    /// Static, so it belongs to no single instance: generatePlayer and Start set it true,
    /// onPlayerDie and gameOver set it false, and addScore ignores points while it is false.
    /// </summary>
    public static bool playing = false;

    [System.NonSerialized]
    public int collectedCoin = 0;

    private GoogleAnalyticsV3 googleAnalytic;

    public GameOverMenuController gameOverMenu;

    /// <summary>
    /// Stays true until the first death; that death offers the save-me menu, and any later death
    /// goes straight to game over.
    /// </summary>
    private bool first = true;

    private void Awake()
    {
        Application.targetFrameRate = 60;

        this.best = GamePref.getScore();
        // Resets the static AI tuning to its starting values, because static fields keep values
        // raised in an earlier round after a scene reload.
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 4.5f;

        this.generatePlayer();

        this.googleAnalytic = FindObjectOfType<GoogleAnalyticsV3>();
        if (googleAnalytic != null)
            googleAnalytic.LogScreen("play one player");
        
    }

    private void generatePlayer()
    {
        playing = true;
        // Spawning is skipped while the current player is still alive, so a repeated revive call
        // cannot create a second archer.
        if (this.player != null && this.player.archer != null && this.player.archer.alive)
            return;
        // Clones the whole prefab object under the same parent and takes the character from its
        // children, including inactive ones, because the clone is only activated after its death
        // listener is wired.
        StickmanArcherCharacter player = Instantiate(playerPrefab, playerPrefab.parent).GetComponentInChildren<StickmanArcherCharacter>(true);
        player.transform.parent.SetSiblingIndex(playerPrefab.GetSiblingIndex());
        player.GetComponentInChildren<HealthController>(true).onDie.AddListener(this.onPlayerDie);
        player.transform.parent.gameObject.SetActive(true);
        // Revive path: the old player's object is destroyed, dead archers on the StickmanA layer
        // are removed, and the new character gets addShield(true, 5f).
        if(this.player != null)
        {
            Destroy(this.player.transform.parent.gameObject);
            foreach(StickmanArcherController stickman in FindObjectsOfType<StickmanArcherController>())
            {
                if(!stickman.alive && stickman.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                    Destroy(stickman.gameObject);
            }
            player.addShield(true, 5f);
        }
        this.player = player;
    }

    private void Start()
    {
        this.scorePart = FindObjectOfType<ScoreBarController>();
        this.scorePart.initValue(this.score);
        playing = true;
        // Rotation starts at 60 s and is undone at 120 s, and both repeat every 120 s, so the
        // barrier is rotated from 60 to 120, 180 to 240, and so on.
        this.InvokeRepeating("rotateBarrier", 60f, 120f);
        this.InvokeRepeating("unRotateBarrier", 120f, 120f);
    }

    public void addScore(int score)
    {
        if (!playing)
            return;
        this.score += score;
        this.scorePart.addScore(score, Vector2.zero);

        // Each threshold compares with ==, so it fires at most once per round and only when the
        // running total lands on it exactly; adding 2 to a score of 3 reaches 5 and skips the step
        // at 4.
        if (this.score == 4)
        {
            foreach (AutomaticSpawnController spawner in FindObjectsOfType<AutomaticSpawnController>())
                spawner.isStickmanMove = true;
        }


        if (this.score == 7)
        {
            this.barrierPanel.gameObject.SetActive(true);
        }


        if(this.score == 12)
        {
            this.moveStickarcher(this.player);
            // The prefab's character is also made to move, so a player respawned from the prefab
            // later starts with the MovableObject already on it.
            this.moveStickarcher(playerPrefab.GetComponentInChildren<StickmanArcherCharacter>(true));
        }

        //change AI

        if(this.score == 4)
        {
            // The perfect-shot range narrows as the score rises: 3–6 at the start, 2–4 at 4, 1–3
            // at 10, 1–2 at 15 and 1–1 at 20.
            AutomaticStickmanController.perfectShotCountMin = 2;
            AutomaticStickmanController.perfectShotCountMax = 4;
        }
        if (this.score == 10)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 3;
        }
        if (this.score == 15)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 2;
        }
        if (this.score == 20)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 1;
        }

        // The shoot delay drops from 4.5 at the start to 3.5 at 10 points and to 3 at 30.
        if (this.score == 10)
            AutomaticStickmanController.shootDelay = 3.5f;
        if (this.score == 30)
            AutomaticStickmanController.shootDelay = 3f;

        // now enemies with too much health

        if (this.score == 50)
            this.stickmanSuperHealth();
        // Called at both 50 and 60; each call stops at the first spawner whose superHealth returns
        // true.
        if (this.score == 60)
            this.stickmanSuperHealth();
        

        
        if(this.score == 20)
        {
            this.twoStickman();
        }
    }

    //make stickman move left right
    private void moveStickarcher(StickmanArcherCharacter targetMove)
    {
        // The object ping-pongs at speed 120 toward the sibling StickmanMovePoint, whose x is
        // first set to the archer's current x, so only the point's y and z differ from the start.
        MovableObject movable = targetMove.gameObject.AddComponent<MovableObject>();
        movable.speed = 120f;
        movable.loopType = iTween.LoopType.pingPong;
        Transform movePoint = targetMove.transform.parent.Find("StickmanMovePoint");
        movePoint.position = new Vector3(targetMove.transform.position.x, movePoint.position.y, movePoint.position.z);
        movable.points = movePoint;
    }

    //if player die
    public void onPlayerDie()
    {
        if (first)
            StartCoroutine(this.showSaveMeMenu(1.5f));
        else
            this.gameOver(1.5f);
        first = false;
        // Cleared after the menu or game over is scheduled, so no points are counted during the
        // 1.5-second delay.
        PlayingSceneController.playing = false;
    }

    IEnumerator showSaveMeMenu(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.saveMeMenu.gameObject.SetActive(true);
        this.saveMeMenu.startUI();
        // Fresh events replace the old ones on every show, so listeners added earlier do not fire
        // again; a purchase revives through generatePlayer, and closing ends the round with no
        // delay.
        this.saveMeMenu.onBuyComplete = new UnityEvent();
        this.saveMeMenu.onClose = new UnityEvent();
        this.saveMeMenu.onBuyComplete.AddListener(this.generatePlayer);
        this.saveMeMenu.onClose.AddListener(delegate { gameOver(0f); });
    }

    // Unhide barrier
    public void rotateBarrier()
    {
        this.barrierPanel.GetComponent<Animator>().SetBool("Rotate", true);
    }

    // Hide barrier
    public void unRotateBarrier()
    {
        this.barrierPanel.GetComponent<Animator>().SetBool("Rotate", false);
    }

    // back to start menu
    public void toStartMenu()
    {
        GlobalFunction.showInterstitialAds();
        SceneManager.startMenu();
    }

    // restart onePlayer
    public void resetGame()
    {
        GlobalFunction.showInterstitialAds();
        SceneManager.playingScene();
    }


    private void gameOver(float delay = 0f)
    {
        playing = false;
        // Saves the score before the panel appears; best was read in Awake, so the panel compares
        // against the record from the start of the round.
        GamePref.updateScore(this.score);
        // A zero delay shows the panel in the same frame instead of waiting in a coroutine.
        if (delay == 0f)
            this.showGameOverMenu();
        else
        {
            StartCoroutine(this.showGameOverMenu(delay));
        }
    }

    IEnumerator showGameOverMenu(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.showGameOverMenu();
    }

    // Show gameover menu
    private void showGameOverMenu()
    {
        // setValue already activates the panel, so the SetActive below repeats that step.
        gameOverMenu.setValue(this.score, this.best, this.collectedCoin);
        this.gameOverMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Searches each Canvas in the scene for the relative path and returns the first match, or null
    /// when no canvas has it.
    /// </summary>
    public Transform find(string path)
    {
        foreach(Canvas canvas in FindObjectsOfType<Canvas>())
        {
            Transform transform = canvas.transform.Find(path);
            if (transform != null)
            {
                return transform;
            }
        }
        return null;
    }

    private void stickmanSuperHealth()
    {
        AutomaticSpawnController[] spawners = FindObjectsOfType<AutomaticSpawnController>();
        foreach (AutomaticSpawnController spawner in spawners)
            if (spawner.superHealth())
                return;
    }

    private void twoStickman()
    {
        // Does nothing when no object with this name exists.
        GameObject parentObject = GameObject.Find("TwoAutomaticStickman");
        if (parentObject == null)
            return;
        Transform parent = parentObject.transform;

        AutomaticSpawnController spawner = FindObjectOfType<AutomaticSpawnController>();
        // Replaces the single spawner with two: a rebuilt clone moved under the parent and a copy
        // of that clone.
        AutomaticSpawnController spawner2 = cloneSpawner(spawner);
        spawner2.transform.SetParent(parent);
        
        AutomaticSpawnController spawner3 = UniGOFunc.Instantiate(spawner2.transform, spawner2.transform.parent).GetComponent<AutomaticSpawnController>();

        RectTransform rect1 = parent.GetChild(0).GetComponent<RectTransform>();
        RectTransform rect2 = parent.GetChild(1).GetComponent<RectTransform>();
        // The parent's first two children serve as layout slots: spawner2 takes the second slot's
        // placement, spawner3 takes the first, and both slots are destroyed afterwards.
        updateSameSize(rect2, spawner2.transform);
        updateSameSize(rect1, spawner3.transform);

        // After the rename, GameObject.Find no longer matches this object, so a later call returns
        // early.
        parent.name = parent.name + "[Updated]";
        // The spawner component is destroyed now and its object ten seconds later.
        Destroy(spawner.gameObject, 10f);
        Destroy(spawner);
        Destroy(rect1.gameObject);
        Destroy(rect2.gameObject);
    }

    private AutomaticSpawnController cloneSpawner(AutomaticSpawnController origin)
    {
        // Builds an empty object with a RectTransform at the original's place in the hierarchy,
        // copies the original's first two children with their names restored, and then copies the
        // spawner component onto it.
        GameObject clone = new GameObject();
        clone.name = origin.name;
        clone.transform.SetParent(origin.transform.parent);
        clone.transform.SetSiblingIndex(origin.transform.GetSiblingIndex());
        clone.AddComponent<RectTransform>();
        updateSameSize(origin.transform, clone.transform);
        Transform origin1 = UniGOFunc.Instantiate(origin.transform.GetChild(0), clone.transform);
        Transform origin2 = UniGOFunc.Instantiate(origin.transform.GetChild(1), clone.transform);

        origin1.name = origin.transform.GetChild(0).name;
        origin2.name = origin.transform.GetChild(1).name;

        AutomaticSpawnController ret = UniGOFunc.CopyComponent<AutomaticSpawnController>(origin, clone);
        return ret;
    }

    /// <summary>
    /// Copies anchors and offsets when the source has a RectTransform, then the world position,
    /// local rotation and local scale; the target must have a RectTransform whenever the source
    /// does.
    /// </summary>
    private static void updateSameSize(Transform origin, Transform target)
    {
        RectTransform originRect = origin.GetComponent<RectTransform>();
        RectTransform rect = target.GetComponent<RectTransform>();
        if (originRect != null)
        {
            rect.offsetMax = originRect.offsetMax;
            rect.offsetMin = originRect.offsetMin;
            rect.anchorMin = originRect.anchorMin;
            rect.anchorMax = originRect.anchorMax;
            
        }
        target.position = origin.position;
        target.localRotation = origin.localRotation;
        target.localScale = origin.localScale;
    }

    public void shareButton()
    {
        var nativeShare = GameObject.FindObjectOfType<NativeShare>();
        // The screenshot share is skipped when no NativeShare exists, but onePlayerShareScore is
        // still called.
        if (nativeShare != null)
            nativeShare.ShareScreenshotWithText("Stickman Archer Fight ! Good game for you...");
        GlobalFunction.onePlayerShareScore();
    }
}
