/*
 * Lays out a centred grid of floor tiles, then runs the levels taken from LevelInfoHolder wave by
 * wave. StartLevel resets game state, makes sure the holder objects exist, places the level's
 * objects and calls SpawnNextWave. SpawnNextWave advances the wave counter, places every pack of
 * the new wave through SpawnPack's grid patterns, and starts _SpawnNextWave, which waits (for the
 * field to clear if the wave asks, then for the wave delay) and calls SpawnNextWave again. Once
 * past the last wave, the level ends as won if no enemies are left at that moment. The shared
 * enemyInstances list gets entries from SpawnPack and loses them through EnemyDestroyed, the
 * coroutine's pruning and ResetLevel.
 */
using Game;
using Game.Enemies.Types;
using Game.Player;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Levels
{
    /// <summary>
    /// Scene singleton: Start reads LevelInfoHolder.instance and SettingsManager.instance, so both
    /// must exist before this component starts.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later instance destroys its own GameObject.
        /// </summary>
        public static LevelManager inst;

        public Transform levelHolder;

        [Header("Floor Generation")]
        public Transform floorHolder;
        /// <summary>
        /// A non-empty list means a floor already exists, so GenerateFloor clears it before
        /// building a new one.
        /// </summary>
        public List<FloorTile> floorTiles = new List<FloorTile>();
        public Transform floorTilePrefab;
        /// <summary>
        /// Number of tiles along x and along z; the total tile count is floorSize.x * floorSize.y.
        /// </summary>
        public Vector2Int floorSize;
        /// <summary>
        /// World spacing between tile centres, also used as each tile's x and z scale.
        /// </summary>
        public Vector2 floorTileSize;
        public float floorAnimationDistance = 5f;
        public float floorAnimationScale = 1f;
        public float floorAnimationSpeed = 1f;

        [Header("Level and Wave Management")]
        public List<Level> levels = new List<Level>();
        public Transform enemyHolder;
        /// <summary>
        /// Enemies still counted as alive for this level; wave progression and the end-of-level
        /// check depend on this list being empty.
        /// </summary>
        public List<EnemyEntity> enemyInstances = new List<EnemyEntity>();
        public Transform projectileHolder;
        /// <summary>
        /// Only emptied, with its objects destroyed, by ResetLevel.
        /// </summary>
        public List<Transform> enemyProjectiles = new List<Transform>();
        /// <summary>
        /// Objects placed by StartLevel, kept so a later start can destroy them first.
        /// </summary>
        public List<Transform> levelObjectInstances = new List<Transform>();
        /// <summary>
        /// -1 means no level has started yet, so the first StartLevel call always runs.
        /// </summary>
        public int currentLevel = -1;
        /// <summary>
        /// Starts at -1 so the first SpawnNextWave increments it to wave 0.
        /// </summary>
        public int currentWave = -1;
        /// <summary>
        /// Used whenever a level's own waveDelay is 0.
        /// </summary>
        public float defaultWaveDelay = 5.0f;

        private void Awake()
        {
            // Singleton
            if (inst == null)
            {
                inst = this;
            }
            else if (inst != this)
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // The list is a reference type, so this shares LevelInfoHolder's list instead of
            // copying it, and any inspector-assigned levels are discarded.
            levels = LevelInfoHolder.instance.levels;
            GenerateFloor();
            // The floor is built before the level, so level objects are placed onto an existing
            // floor.
            StartLevel(SettingsManager.instance.levelIndex);
        }

        private void Update()
        {

        }

        public void GenerateFloor()
        {
            // Reset if a floor already exists
            if (floorTiles.Count > 0)
            {
                // Runs before holder checks so old tiles are gone before new ones are parented.
                ClearFloor();
            }

            // Check for the holder object
            if (floorHolder == null)
            {
                if (levelHolder == null)
                {
                    // Make sure nothing exists
                    levelHolder = new GameObject("LevelHolder").transform;
                    levelHolder.position = Vector3.zero;

                    // A new LevelHolder means any old holders are dropped along with it; Destroy
                    // takes effect at frame end, so the fields are cleared for new holders now.
                    if (enemyHolder != null) Destroy(enemyHolder.gameObject);
                    if (projectileHolder != null) Destroy(projectileHolder.gameObject);
                    enemyHolder = null;
                    projectileHolder = null;
                }

                // Get the holder
                floorHolder = new GameObject("FloorHolder").transform;
                // The floor sits under levelHolder, so a new LevelHolder also gets a new floor
                // holder.
                floorHolder.parent = levelHolder;
            }

            // Instantiate floor tiles
            for (int i = 0; i < floorSize.x; i++)
            {
                // Offsets use integer division to centre the grid: floorSize.x 5 with tile size 2
                // gives x at -4, -2, 0, 2, 4, while floorSize.x 4 gives -4 to 2, shifted half a
                // step toward negative.
                for (int j = 0; j < floorSize.y; j++)
                {
                    // Create the object
                    var floorTile = Instantiate(floorTilePrefab);

                    // Set its position
                    floorTile.transform.position = new Vector3((i - floorSize.x / 2) * floorTileSize.x, 0, (j - floorSize.y / 2) * floorTileSize.y);

                    // Give it the parent
                    floorTile.parent = floorHolder;

                    // Resize it
                    floorTile.localScale = new Vector3(floorTileSize.x, 1, floorTileSize.y);

                    // Add it to the handler list
                    floorTiles.Add(floorTile.GetComponent<FloorTile>());
                }
            }
        }

        /// <summary>
        /// Removes from the front until empty, so the list is empty afterwards even if some entries
        /// were already destroyed.
        /// </summary>
        public void ClearFloor()
        {
            while (floorTiles.Count > 0)
            {
                var floorTile = floorTiles[0];
                floorTiles.RemoveAt(0);

                // Unity's overloaded null check also skips tiles destroyed elsewhere;
                // DestroyImmediate removes the rest at once rather than at frame end.
                if (floorTile != null)
                    DestroyImmediate(floorTile.gameObject);
            }
        }

        /// <summary>
        /// Does nothing when levelID is already the current level unless forceLevelStart is true;
        /// ResetLevel leaves currentLevel unchanged, so restarting the same level needs the flag.
        /// </summary>
        public void StartLevel(int levelID, bool forceLevelStart = false)
        {
            if (currentLevel != levelID || forceLevelStart)
            {
                // Reset
                StateManager.inst.Reset(GameEntity.State.Order);

                // Set the currentLevel
                currentLevel = levelID;
                // Rewound so SpawnNextWave begins the new level at wave 0.
                currentWave = -1;

                // Check for the holder objects
                if (levelHolder == null)
                {
                    // Make sure nothing exists
                    levelHolder = new GameObject("LevelHolder").transform;
                    levelHolder.position = Vector3.zero;

                    // A fresh LevelHolder means the old enemy and projectile holders belong to a
                    // dropped hierarchy, so they are destroyed and rebuilt below.
                    if (enemyHolder != null) Destroy(enemyHolder.gameObject);
                    if (projectileHolder != null) Destroy(projectileHolder.gameObject);
                    enemyHolder = null;
                    projectileHolder = null;
                }

                // Recreated here so SpawnPack always has a parent for enemies.
                if (enemyHolder == null)
                {
                    enemyHolder = new GameObject("EnemyHolder").transform;
                    enemyHolder.position = Vector3.zero;
                    enemyHolder.parent = levelHolder;
                }

                if (projectileHolder == null)
                {
                    projectileHolder = new GameObject("ProjectileHolder").transform;
                    projectileHolder.position = Vector3.zero;
                    projectileHolder.parent = levelHolder;
                }

                // Drop the level objects of an earlier start
                foreach (var levelObjectInstance in levelObjectInstances)
                {
                    // Unity null check skips objects already destroyed elsewhere.
                    if (levelObjectInstance != null) Destroy(levelObjectInstance.gameObject);
                }
                levelObjectInstances.Clear();

                // Load In Level Objects
                foreach (var levelObject in levels[currentLevel].levelObjects)
                {
                    var levelObjectInstance = Instantiate(levelObject.levelObjectPrefab);
                    levelObjectInstance.parent = levelHolder;
                    // Set after parenting, so the stored position is treated as a world position.
                    levelObjectInstance.position = levelObject.position;

                    levelObjectInstances.Add(levelObjectInstance);
                }

                // Start Waves
                SpawnNextWave();
            }
        }

        /// <summary>
        /// Freezes the game, cuts player input and collisions, and shows the result; ResetLevel
        /// undoes the freeze.
        /// </summary>
        public void EndLevel(bool won)
        {
            Debug.Log("Level Ended! Won? " + won);

            // With timeScale at 0, any running WaitForSeconds in _SpawnNextWave stops advancing.
            Time.timeScale = 0;
            PlayerEntity.inst.playerController.DisableInput();
            PlayerEntity.inst.DisableCollisions();

            // Increment score
            if (won)
                ScoreManager.inst.IncreaseScore(100000);

            // Load end screen
            if (won)
            {
                // Check if tutorial level
                if (currentLevel == IngameUIHandler.inst.tutorialLevelIndex)
                {
                    // A won tutorial level opens the tutorial dialogue for the current wave
                    // instead of the end screen, and returns before LoadEndScreen.
                    GamePause.instance.PauseGame();

                    IngameUIHandler.inst.OpenTutorialDialogue(currentWave);
                    return;
                }
            }

            // Reached for every loss and for wins outside the tutorial level.
            IngameUIHandler.inst.LoadEndScreen(won);
        }

        public void ResetLevel()
        {
            // Stops the wave coroutine so no further waves spawn into the reset level; wave and
            // level counters are left as they are.
            StopAllCoroutines();

            PlayerEntity.inst.ResetAll();

            // Delete all current enemies
            while (enemyInstances.Count > 0)
            {
                // Unity null checks skip entries whose objects are already destroyed; the entry is
                // removed either way.
                if (enemyInstances[0] != null && enemyInstances[0].gameObject != null)
                    Destroy(enemyInstances[0].gameObject);
                enemyInstances.RemoveAt(0);
            }

            while (enemyProjectiles.Count > 0)
            {
                if (enemyProjectiles[0] != null && enemyProjectiles[0].gameObject != null)
                    Destroy(enemyProjectiles[0].gameObject);
                enemyProjectiles.RemoveAt(0);
            }

            PickUpManager.inst.Clear();

            // Reset
            StateManager.inst.Reset(GameEntity.State.Order);

            // Restores the timeScale set to 0 by EndLevel.
            Time.timeScale = 1;
            PlayerEntity.inst.playerController.EnableInput();
            PlayerEntity.inst.EnableCollisions();
        }

        /// <summary>
        /// Advances to the next wave of the current level and spawns all of its packs.
        /// </summary>
        public void SpawnNextWave()
        {
            currentWave++;
            // Past the last wave: the level is won only if nothing is left alive at this call;
            // otherwise it returns without scheduling anything.
            if (currentWave >= levels[currentLevel].waves.Count)
            {
                if (enemyInstances.Count == 0)
                {
                    EndLevel(true);
                }

                return;
            }

            // Check if tutorial level
            if (currentLevel == IngameUIHandler.inst.tutorialLevelIndex)
            {
                // On the tutorial level every wave pauses the game and opens its dialogue before
                // the wave spawns.
                GamePause.instance.PauseGame();

                IngameUIHandler.inst.OpenTutorialDialogue(currentWave);
            }

            var packs = levels[currentLevel].waves[currentWave].packs;
            for (int i = 0; i < packs.Count; i++)
            {
                var pack = packs[i];

                SpawnPack(pack);
            }

            // Each call schedules exactly one follow-up, so waves advance one at a time until the
            // last.
            StartCoroutine(_SpawnNextWave());
        }

        /// <summary>
        /// Places one pack's enemies on a square grid filtered by its spawning pattern and returns
        /// how many were spawned.
        /// </summary>
        public int SpawnPack(Pack pack)
        {
            // -1 because the Grid will result in (packSize + 1)^2 amount of enemies
            pack.packSize = Mathf.Max(0, pack.packSize - 1);

            // Centres the grid on x and pushes it 15 units forward: an input packSize of 3 (2
            // after the step above) with enemySize.x 1 starts at x -1, so columns 0, 1, 2 land at
            // -1, 0, 1.
            Vector3 offset = new Vector3(-((pack.packSize * pack.enemySize.x) / 2.0f) + pack.packOffset.x, 0.5f, 15 + pack.packOffset.z);
            // direction is counted in 45-degree steps around y; the same rotation turns both
            // positions and facing, around enemyHolder's origin.
            Quaternion offsetRot = Quaternion.Euler(0, pack.direction * 45, 0);

            // Grid cells to test: an input packSize of 3 gives 3 by 3, 9 cells.
            int size = (pack.packSize + 1) * (pack.packSize + 1);

            int enemyCount = 0;
            // Every spawn passes through here, so enemyCount and enemyInstances always match the
            // enemies actually created.
            Transform SpawnEnemy(Vector3 position)
            {
                var enemy = Instantiate(pack.prefab);
                enemy.parent = enemyHolder;

                enemy.localPosition = (offsetRot * (offset + position));
                // Turned 180 degrees before the pack rotation, so enemies face back toward the
                // origin side of the grid.
                enemy.localRotation = (offsetRot * Quaternion.Euler(0, 180, 0));

                var enemyEntity = enemy.GetComponentInChildren<EnemyEntity>();
                enemyEntity.InitiateMovement(pack.movementPattern, pack.direction);

                enemyCount++;
                enemyInstances.Add(enemyEntity);

                return enemy;
            }

            switch (pack.spawningPattern)
            {
                case Pack.SpawningPattern.box:
                    // Box keeps every cell: an input packSize of 3 spawns 9 enemies.
                    for (int i = 0; i < size; i++)
                    {
                        var position = new Vector3((i % (pack.packSize + 1)) * pack.enemySize.x, 0,
                            (i / (pack.packSize + 1)) * pack.enemySize.z);

                        SpawnEnemy(position);
                    }
                    break;
                case Pack.SpawningPattern.rectangle:
                    for (int i = 0; i < size; i++)
                    {
                        var column = i % (pack.packSize + 1);
                        var row = i / (pack.packSize + 1);

                        // Check if Edge
                        if (column == 0 || column == pack.packSize || row == 0 || row == pack.packSize)
                        {
                            var position = new Vector3(column * pack.enemySize.x, 0, row * pack.enemySize.z);

                            SpawnEnemy(position);
                        }
                    }
                    break;
                case Pack.SpawningPattern.sphere:
                    // Sphere keeps cells strictly inside a radius around the grid centre; with a 3
                    // by 3 grid and enemySize 1 the radius is 1.25, so the centre and four edge
                    // midpoints (distance 1) spawn but the corners (1.414) do not, giving 5.
                    Vector3 center = new Vector3((pack.enemySize.x * pack.packSize) / 2.0f, 0f, (pack.enemySize.z * pack.packSize) / 2.0f);
                    for (int i = 0; i < size; i++)
                    {
                        var column = i % (pack.packSize + 1);
                        var row = i / (pack.packSize + 1);

                        var position = new Vector3(column * pack.enemySize.x, 0, row * pack.enemySize.z);

                        var radius = ((pack.packSize + .5f) / 2.0f) * Mathf.Min(pack.enemySize.x, pack.enemySize.z);

                        if (Vector3.Distance(center, position) < radius)
                        {
                            SpawnEnemy(position);
                        }
                    }
                    break;
                // Circle keeps cells near a ring; with a 3 by 3 grid and enemySize (1,1,1) the
                // radius is 1 and the tolerance 0.693 (0.4 times the full 3D magnitude), so edges
                // (off by 0) and corners (off by 0.414) spawn while the centre (off by 1) does
                // not, giving 8.
                case Pack.SpawningPattern.circle:
                    center = new Vector3((pack.enemySize.x * pack.packSize) / 2.0f, 0f, (pack.enemySize.z * pack.packSize) / 2.0f);
                    for (int i = 0; i < size; i++)
                    {
                        var column = i % (pack.packSize + 1);
                        var row = i / (pack.packSize + 1);

                        var position = new Vector3(column * pack.enemySize.x, 0, row * pack.enemySize.z);

                        var radius = (pack.packSize / 2.0f) * Mathf.Min(pack.enemySize.x, pack.enemySize.z);
                        var dist = Vector3.Distance(center, position);

                        var treshhold = 0.4f * pack.enemySize.magnitude;
                        if (Mathf.Abs(dist - radius) <= treshhold)
                        {
                            SpawnEnemy(position);
                        }
                    }
                    break;
                case Pack.SpawningPattern.cross:
                    for (int i = 0; i < size; i++)
                    {
                        var column = i % (pack.packSize + 1);
                        var row = i / (pack.packSize + 1);

                        // Both diagonals; the centre satisfies both conditions but spawns once, so
                        // a 3 by 3 grid gives 5.
                        if (column == row || column == pack.packSize - row)
                        {
                            var position = new Vector3(column * pack.enemySize.x, 0, row * pack.enemySize.z);

                            SpawnEnemy(position);
                        }
                    }
                    break;
                case Pack.SpawningPattern.twolines:
                    var amount = 2;
                    // The two lines split the pack's width, so packSize 3 gives a spacing of one
                    // enemy width and packSize 2 half of one. This pattern spawns packSize rows of
                    // two, not packSize + 1.
                    var lineDist = pack.packSize / (float)amount * pack.enemySize.x;
                    // xPos; offset already holds the pack's horizontal offset
                    var x = 0f;
                    // With a reduced packSize of 2 and enemySize.x 1, lineDist is 1, so each row
                    // places enemies at x 0.5 and 1.5, giving 4 enemies; an input packSize of 0 or
                    // 1 spawns none.
                    for (int i = 0; i < pack.packSize; i++)
                    {
                        var position = new Vector3(x, 0, i * pack.enemySize.z);
                        position.x += lineDist/2.0f;

                        for (int j = 0; j < amount; j++)
                        {
                            SpawnEnemy(position + new Vector3(j * lineDist, 0, 0));
                        }
                    }
                    break;
                default:
                    // Unknown patterns spawn nothing, so the returned count is 0.
                    Debug.LogError("Spawning Pattern not implemented! No enemies will be spawned!");
                    break;
            }

            // Undoes the earlier decrement; an input packSize of 0 was clamped to 0 and so ends as
            // 1.
            pack.packSize++;

            // SpawnNextWave ignores this count.
            return enemyCount;
        }

        /// <summary>
        /// Enemies not in the list are ignored; List.Remove drops only the first matching entry.
        /// </summary>
        public void EnemyDestroyed(EnemyEntity enemy)
        {
            if (enemyInstances.Contains(enemy))
            {
                enemyInstances.Remove(enemy);
            }
        }

        /// <summary>
        /// Runs once per wave and ends by calling SpawnNextWave, which starts the next run of this
        /// coroutine.
        /// </summary>
        IEnumerator _SpawnNextWave()
        {
            if (!levels[currentLevel].waves[currentWave].spawnIfNotClear)
            {
                // Wait till all enemies are defeated
                while (enemyInstances.Count > 0)
                {
                    // Entries destroyed without going through EnemyDestroyed still count as alive,
                    // so they are pruned here; i-- keeps the index on the element shifted into
                    // place.
                    for (int i = 0; i < enemyInstances.Count; i++)
                    {
                        if (enemyInstances[i] == null)
                        {
                            enemyInstances.RemoveAt(i);
                            i--;
                        }
                    }

                    // Polls every quarter second of scaled time, so it stalls while timeScale is
                    // 0.
                    yield return new WaitForSeconds(0.25f);
                }
            }

            // Check that there is a next wave before waiting
            if (currentWave < levels[currentLevel].waves.Count - 1)
            {
                // Wait for specified time before spawning the next wave
                float waveDelay = levels[currentLevel].waveDelay == 0 ? defaultWaveDelay : levels[currentLevel].waveDelay;
                yield return new WaitForSeconds(waveDelay);
            }

            SpawnNextWave();
        }
    }
}
