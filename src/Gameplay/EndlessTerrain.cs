/*
 * Keeps an unbroken row of terrain pieces under the camera's horizontal view as the camera moves.
 * Each frame it recomputes the visible x range and despawns pieces that have scrolled past the
 * left edge plus a margin back into the LeanPool pool. It then spawns randomly chosen prefabs at
 * the right end until the newest piece starts beyond the right edge. The list is kept in
 * left-to-right order, so only its front is checked for removal and only its back for extension.
 */
using System.Collections.Generic;
using Lean;
using UnityEngine;

namespace Gameplay
{
    public class EndlessTerrain : MonoBehaviour
    {
        [SerializeField] private GameObject _startingTerrainPrefab;
        [SerializeField] private float _startingTerrainOffsetX;

        [SerializeField] private GameObject[] _terrainPrefabs;
        [SerializeField] private float _offsetY;
        [SerializeField] private float _destroyMargin;

        private Camera _camera;
        /// <summary>
        /// Width divided by height; half the visible width equals orthographicSize times this
        /// ratio.
        /// </summary>
        private float _screenRatio;

        private float _cameraLeft;
        private float _cameraRight;
        private List<Terrain> _terrains;

        private void Awake()
        {
            _camera = Camera.main;
            _screenRatio = (float) Screen.width / (Screen.height * 1f);
            _terrains = new List<Terrain>();
        }

        private void Start()
        {
            AddStartingTerrain();
        }

        /// <summary>
        /// Runs in Start so the list already holds one piece when the first Update reads its last
        /// entry.
        /// </summary>
        private void AddStartingTerrain()
        {
            UpdateCameraBounds();

            Vector2 initialPosition =
                new Vector2(_cameraLeft + _startingTerrainOffsetX, _offsetY);
            Terrain terrain = Instantiate(_startingTerrainPrefab, initialPosition,
                Quaternion.identity, transform).GetComponent<Terrain>();
            _terrains.Add(terrain);
        }

        private void Update()
        {
            UpdateCameraBounds();
            PoolUselessTerrains();
            AddNextTerrainIfNeeded();
        }

        private void UpdateCameraBounds()
        {
            // Example: camera x 0, size 5, ratio 16/9 gives left about -8.89 and right about 8.89.
            _cameraLeft = _camera.transform.position.x - _camera.orthographicSize * _screenRatio;
            _cameraRight = _cameraLeft + _camera.orthographicSize * _screenRatio * 2;
        }

        private void PoolUselessTerrains()
        {
            // Stops at the first piece still in range, since every piece behind it lies further
            // right.
            while (_terrains.Count > 0)
            {
                Terrain terrain = _terrains[0];
                if (terrain.GetRight() < _cameraLeft - _destroyMargin)
                {
                    LeanPool.Despawn(terrain.gameObject, 0f);
                    _terrains.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }
        }

        private void AddNextTerrainIfNeeded()
        {
            Terrain lastTerrain = _terrains[_terrains.Count - 1];
            // Recurses, placing each new piece at the previous piece's right edge so they abut,
            // until the last piece starts beyond the camera's right edge.
            if (lastTerrain.GetLeft() < _cameraRight)
            {
                AddTerrainAt(lastTerrain.GetRight());
                AddNextTerrainIfNeeded();
            }
        }

        private void AddTerrainAt(float posX)
        {
            Terrain terrain = LeanPool.Spawn(
                _terrainPrefabs[Random.Range(0, _terrainPrefabs.Length)],
                new Vector2(posX, _offsetY), Quaternion.identity,
                transform).GetComponent<Terrain>();
            _terrains.Add(terrain);
        }
    }
}
