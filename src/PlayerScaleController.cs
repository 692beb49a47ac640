/*
 * Chooses either the normal or the big set of values from the player cohort at Start. It applies
 * them to the player's starting height, this object's uniform scale and both trails' start widths.
 */
using UnityEngine;

public class PlayerScaleController : MonoBehaviour
{
    [SerializeField]
    TrailRenderer _baseTrailRenderer;
    [SerializeField]
    TrailRenderer _perfectTrailRenderer;

    [SerializeField] float _normalStartingY;

    [SerializeField] float _normalPlayerScale;

    [SerializeField] float _normalTrailWidth;
    [SerializeField] float _normalPerfectTrailWidth;

    [Header("Big Ball")]
    [SerializeField] float _bigStartingY;

    [SerializeField] float _bigPlayerScale;

    [SerializeField] float _bigTrailWidth;
    [SerializeField] float _bigPerfectTrailWidth;

    void Start()
    {
        string playerCohort = VoodooSauce.GetPlayerCohort();
        // The "Big Ball" and "Skins" cohorts both get the big values, and every other cohort gets
        // the normal ones.
        bool bigPlayer = playerCohort == "Big Ball" || playerCohort == "Skins";

        // A Rigidbody2D must exist on this object or a child. Only the y of that object's position
        // is replaced.
        Rigidbody2D playerBody = GetComponentInChildren<Rigidbody2D>();
        GameObject playerGO = playerBody.gameObject;
        Vector3 playerPosition = playerGO.transform.position;
        playerGO.transform.position = new Vector3(playerPosition.x, bigPlayer ? _bigStartingY : _normalStartingY, playerPosition.z);

        transform.localScale = bigPlayer ? new Vector3(_bigPlayerScale, _bigPlayerScale, _bigPlayerScale) : new Vector3(_normalPlayerScale, _normalPlayerScale, _normalPlayerScale);

        _baseTrailRenderer.startWidth = bigPlayer ? _bigTrailWidth : _normalTrailWidth;
        _perfectTrailRenderer.startWidth = bigPlayer ? _bigPerfectTrailWidth : _normalPerfectTrailWidth;
    }
}
