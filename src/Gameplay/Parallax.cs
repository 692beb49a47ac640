/*
 * Scrolls a row of copies of one sprite item sideways against the movement of a followed
 * transform, and keeps that row covering the orthographic camera's view. Awake measures the item's
 * combined sprite bounds once. Each Update then recomputes the camera's left and right edges and
 * shifts every item. It deactivates items that lie wholly outside the view into a pool, then fills
 * gaps first on the right and then on the left, reusing pooled items before instantiating copies.
 * _items stays ordered left to right, which the culling and filling steps rely on because they
 * only inspect its two ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gameplay
{
	public class Parallax : MonoBehaviour
	{
		[SerializeField]
		private GameObject _item;
		[SerializeField]
		private Transform _follow;
		[SerializeField]
		private float _speed;

		private Camera _camera;
		private float _screenRatio;

		private float _cameraLeft;
		private float _cameraRight;
		private float _itemHalfWidth;

		private float _itemPivotX; //distance between _item.transform.localPosition.x and the visual center of _item on the x axis

		private Vector3 _followPreviousPosition;
		private List<GameObject> _items;
		private List<GameObject> _itemsPool;

		private void Awake()
		{
			_camera = Camera.main;
			// The aspect ratio is sampled once here, so the camera bounds use the screen size as
			// it was at Awake.
			_screenRatio = Screen.width * 1.0f / (Screen.height * 1.0f);

			_items = new List<GameObject>();
			// The scene's own item is the first tile and also the template whose y and parent
			// every later copy takes.
			_items.Add(_item);

			_itemsPool = new List<GameObject>();

			ComputeItemSize();
			// Starting from the current position makes the first frame's movement zero.
			_followPreviousPosition = _follow.transform.position;
		}

		private void ComputeItemSize()
		{
            //Use List so we can Toggle component using the editor
            List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>(_item.GetComponents<SpriteRenderer>());
            spriteRenderers.AddRange(_item.GetComponentsInChildren<SpriteRenderer>());

            // At least one SpriteRenderer must exist on the item or its children.
            // GetComponentsInChildren also returns renderers on the root, and encapsulating their
            // bounds twice does not change the result.
            Bounds itemBounds = spriteRenderers[0].bounds;
			for (int i = 1; i < spriteRenderers.Count; i++)
			{
				itemBounds.Encapsulate(spriteRenderers[i].bounds);
			}

			_itemPivotX = itemBounds.center.x - _item.transform.position.x;
			_itemHalfWidth = itemBounds.size.x / 2.0f;
		}

		private void Update()
		{
			// The bounds must be current before the culling and filling steps compare item borders
			// against them.
			UpdateCameraBounds();

			MoveItems();
			// Culling runs before filling. If every item was culled, AddNeededItemsAtRight
			// rebuilds the row from the left edge, so AddNeededItemsAtLeft can always read
			// _items[0].
			PoolUselessItems();
			AddNeededItemsAtRight();
			AddNeededItemsAtLeft();
		}

		private void UpdateCameraBounds()
		{
			_cameraLeft = _camera.transform.position.x - _camera.orthographicSize * _screenRatio;
			// Example: camera x 0, orthographicSize 5, ratio 16/9 gives a left edge of -8.89 and a
			// right edge of 8.89.
			_cameraRight = _cameraLeft + _camera.orthographicSize * _screenRatio * 2.0f;
		}

		private void MoveItems()
		{
			// Items move opposite to the followed object, scaled by _speed. If it moves +2 with
			// _speed 0.5, movement is -1, so every item shifts 1 unit left.
			float movement = (_followPreviousPosition.x - _follow.transform.position.x) * _speed;
			_followPreviousPosition = _follow.transform.position;

			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].transform.position = new Vector2(_items[i].transform.position.x + movement, _items[i].transform.position.y);
			}
		}

		private void PoolUselessItems()
		{
			GameObject item;
			while (_items.Count > 0)
			{
				item = _items[0];
				if (GetItemRightBorder(item) < _cameraLeft)
				{
					_itemsPool.Add(item);
					item.SetActive(false);
					_items.RemoveAt(0);
				}
				else
					break;
			}

			while (_items.Count > 0)
			{
				item = _items[_items.Count - 1];
				if (GetItemLeftBorder(item) > _cameraRight)
				{
					_itemsPool.Add(item);
					item.SetActive(false);
					_items.RemoveAt(_items.Count - 1);
				}
				else
					break;
			}
		}

		private float GetItemRightBorder(GameObject item)
		{
			return item.transform.position.x + _itemPivotX + _itemHalfWidth;
		}

		private float GetItemLeftBorder(GameObject item)
		{
			return item.transform.position.x + _itemPivotX - _itemHalfWidth;
		}

		private void AddNeededItemsAtRight()
		{
			// When culling emptied the list, the tiling starts again from the camera's left edge.
			if (_items.Count == 0)
				AddTerrainAt(_cameraLeft + _itemHalfWidth - _itemPivotX, false);

			GameObject rightItem = _items[_items.Count - 1];
			if (GetItemRightBorder(rightItem) < _cameraRight)
			{
				// The new item's left border, posX + _itemPivotX - _itemHalfWidth, lands exactly
				// on the old right border. Recursion repeats this until the row reaches the
				// camera's right edge.
				AddTerrainAt(GetItemRightBorder(rightItem) + _itemHalfWidth - _itemPivotX, false);

				AddNeededItemsAtRight();
			}
		}

		private void AddNeededItemsAtLeft()
		{
			GameObject leftItem = _items[0];
			if (GetItemLeftBorder(leftItem) > _cameraLeft)
			{
				// Mirrors the right side: the new item's right border equals the old left border.
				AddTerrainAt(GetItemLeftBorder(leftItem) - _itemHalfWidth - _itemPivotX, true);

				AddNeededItemsAtLeft();
			}
		}

		private void AddTerrainAt(float posX, bool insertInsteadOfAdd)
		{
			GameObject newItem;
			Vector2 position = new Vector2(posX, _item.transform.position.y);

			if (_itemsPool.Count == 0)
				newItem = Instantiate(_item, position, Quaternion.identity, _item.transform.parent);
			else
			{
				newItem = _itemsPool[0];
				_itemsPool.RemoveAt(0);
				newItem.SetActive(true);
				newItem.transform.position = position;
			}

			if (insertInsteadOfAdd)
				_items.Insert(0, newItem);
			else
				_items.Add(newItem);
		}
	}
}
