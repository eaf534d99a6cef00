/*
 * Keeps live Transforms grouped into categories that are set up in the inspector, and answers
 * targeting queries over them. Objects join or leave a category through AddObject and
 * RemoveObject, and the category is chosen by matching the object's tag against each
 * categoryTagName. Every public query first resolves its category through GetCategory, then
 * filters, sorts or scans that category's list. Some queries sort the shared Objects list in
 * place, so its order changes between calls, while others work on a copy. An unknown tag usually
 * yields null and a logged error, though a few methods return an empty array or false instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActiveObjectManager : Singleton<ActiveObjectManager>
{
    /// <summary>
    /// Each entry's categoryTagName is compared exactly against Transform.tag; if two entries share
    /// a name, GetCategory always returns the first one.
    /// </summary>
    [SerializeField]
    private ObjectCategory[] objectCategories; 
    [System.Serializable]
    public class ObjectCategory
    {
        public string categoryTagName;

        /// <summary>
        /// Objects is a property, and Unity's serializer does not fill properties, so the
        /// constructor gives each category the empty list that AddObject appends to at runtime.
        /// </summary>
        public ObjectCategory()
        {
            Objects = new List<Transform>();
        }

        public List<Transform> Objects { get; set; }
        
        /// <summary>
        /// Works on a copy so that filtering and sorting never reorder Objects. Off-screen entries
        /// are dropped first, so fewer items need sorting. The remaining entries are ordered by
        /// squared distance, which ranks the same as true distance without a square root. Returns
        /// null for an empty category or when nothing is on screen.
        /// </summary>
        public Transform GetClosestObject(Vector3 myPos, bool onlyVisible = true)
        {
            List<Transform> potentialObjects = new List<Transform>(Objects);
            if (potentialObjects.Count < 1)
                return null;
            if (onlyVisible)
            {
                //remove all of the objects that cant be seen so that we dont have to sort them later
                for (int i = potentialObjects.Count - 1; i >= 0; i--)
                {
                    if (!CameraManager.PointIsOnScreen(potentialObjects[i].position))
                        potentialObjects.RemoveAt(i);
                }
            }
            if (potentialObjects.Count < 1)
                return null;
            potentialObjects.Sort((x, y) => (x.position - myPos).sqrMagnitude.CompareTo((y.position - myPos).sqrMagnitude));
            return potentialObjects[0];
        }

        /// <summary>
        /// Sorts Objects itself by squared distance, then returns the nearest entry that is not
        /// ignoredObject. For example, with the ignored object at distance 2 and another at 5, the
        /// one at 5 is returned. Returns null when the ignored object is the only entry.
        /// </summary>
        public Transform GetClosestObject(Vector3 myPos, Transform ignoredObject)
        {
            if (Objects.Count < 1)
                return null;
            Objects.Sort((x, y) => (x.position - myPos).sqrMagnitude.CompareTo((y.position - myPos).sqrMagnitude));
            if (ignoredObject == null)
                return Objects[0];
            for (int i = 0; i < Objects.Count; i++)
            {
                if (ignoredObject != Objects[i])
                {
                    return Objects[i];
                }
            }
            return null;
        }

        public Transform GetClosestObjectWithinDistance(Vector3 myPos, float distance, Transform ignoredObject)
        {
            // The range test uses true distance and is inclusive, so an object exactly at
            // `distance` qualifies. Survivors are then ranked by squared distance in a separate
            // copy, which leaves Objects unordered.
            List<Transform> potentialTargets = Objects.FindAll(trans => Vector3.Distance(trans.position, myPos) <= distance);
            if (potentialTargets.Count < 1)
                return null;
            potentialTargets.Sort((x, y) => (x.position - myPos).sqrMagnitude.CompareTo((y.position - myPos).sqrMagnitude));
            if (ignoredObject == null)
                return potentialTargets[0];
            for (int i = 0; i < potentialTargets.Count; i++)
            {
                if (ignoredObject != potentialTargets[i])
                {                    
                    return potentialTargets[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for an empty category but an empty array when no entry has a Formation with
        /// OpenSlots above zero. GetOpenFormation handles both results.
        /// </summary>
        public Transform[] GetAvailableFormationEnemies()
        {
            if (Objects.Count < 1)
                return null;
            return Objects.FindAll(enemy => enemy.GetComponent<Formation>() != null && enemy.GetComponent<Formation>().OpenSlots > 0).ToArray();
        }

        public Transform[] GetObjectsWithinDistance(Vector3 myPos, float distance)
        {
            if (Objects.Count < 1)
                return null;
            return Objects.FindAll(trans => Vector3.Distance(trans.position, myPos) <= distance).ToArray();
        }

        /// <summary>
        /// Sorts Objects in place by the unsigned angle, in degrees from 0 to 180, between axis and
        /// the Utility.DirectionVector from targetPoint to each object. The out value repeats that
        /// angle for the winner and is 0 when the category is empty.
        /// </summary>
        public Transform GetObjectAtClosestAngleComparedToAxis(Vector3 axis, Vector3 targetPoint, out float ClosestObjectAngle)
        {
            if (Objects.Count < 1)
            {
                ClosestObjectAngle = 0;
                return null;
            }
            Objects.Sort((x, y) =>
            Mathf.Abs(Vector3.Angle(axis, Utility.DirectionVector(targetPoint, x.position))).CompareTo(
                Mathf.Abs(Vector3.Angle(axis, Utility.DirectionVector(targetPoint, y.position)))));

            ClosestObjectAngle = Mathf.Abs(Vector3.Angle(axis, Utility.DirectionVector(targetPoint, Objects[0].position)));
            return Objects[0];
        }

        /// <summary>
        /// Works on a copy holding only on-screen objects and ranks them by angle² × squared
        /// distance, lowest first. For example, A at 10° and distance 20 scores 100·400 = 40000,
        /// while B at 30° and distance 5 scores 900·25 = 22500, so B wins despite the wider angle.
        /// Returns null when nothing is on screen.
        /// </summary>
        public Transform GetMissileTargetObject(Vector3 axis, Vector3 targetPoint)
        {
            if (Objects.Count < 1)
                return null;

            List<Transform> potentialTargets = new List<Transform>(Objects);
            potentialTargets.RemoveAll(obj => !CameraManager.PointIsOnScreen(obj.position));
            potentialTargets.Sort((x, y) =>
                (Mathf.Pow(Vector3.Angle(axis, x.position - targetPoint),2) * (targetPoint - x.position).sqrMagnitude).CompareTo(
                (Mathf.Pow(Vector3.Angle(axis, y.position - targetPoint),2) * (targetPoint - y.position).sqrMagnitude))
            );
            return potentialTargets.Count > 0 ? potentialTargets[0] : null;
        }



        /// <summary>
        /// Same in-place angular sort as the overload above, without reporting the winning angle.
        /// </summary>
        public Transform GetObjectAtClosestAngleComparedToAxis(Vector3 axis, Vector3 targetPoint)
        {
            if (Objects.Count < 1)
            {
                return null;
            }
            Objects.Sort((x, y) =>
            Mathf.Abs(Vector3.Angle(axis, Utility.DirectionVector(targetPoint, x.position))).CompareTo(
                Mathf.Abs(Vector3.Angle(axis, Utility.DirectionVector(targetPoint, y.position)))));

            return Objects[0];
        }
        //irritatingly hacked boss code
        public Transform GetObjectWithMostHealth(bool findMaxHealth = false, EnemyHealthManager exclude = null)
        {
            // Only on-screen objects are considered. A single candidate is returned at once unless
            // it is the excluded one. Otherwise the excluded component is removed and the rest are
            // sorted in descending order by maxHealth or CurrentHealth. If exclusion leaves
            // nothing, the result is null.
            List<EnemyHealthManager> objects = new List<EnemyHealthManager>();
            foreach (var item in Objects)
            {
                if (CameraManager.PointIsOnScreen(item.position))
                    objects.Add(item.GetComponent<EnemyHealthManager>()); 
            }
            if (objects.Count < 1)
                return null;
            if (objects.Count == 1 && objects[0] != exclude)
                return objects[0].transform;
            if (exclude != null)
                objects.Remove(exclude);
            if (objects.Count < 1)
                return null;
            if (findMaxHealth)
                objects.Sort((x, y) => y.maxHealth.CompareTo(x.maxHealth));
            else
                objects.Sort((x, y) => y.CurrentHealth.CompareTo(x.CurrentHealth));

            return objects[0].transform;
        }

        /// <summary>
        /// Temporarily takes exclude out of Objects, sorts Objects in place in ascending order by
        /// CurrentHealth or by CurrentHealth / maxHealth, and then appends exclude back. After the
        /// call, exclude therefore sits at the end of the list. Every return path restores it.
        /// </summary>
        public EnemyHealthManager GetObjectWithLeastHealth(bool sortProportionally, Transform exclude = null)
        {
            // Records whether exclude was actually in the list, so it is re-added only in that
            // case and an unregistered transform never gets inserted.
            bool excludeRemoved = false;
            if (exclude != null)
                excludeRemoved = Objects.Remove(exclude);

            if (Objects.Count < 1)
            {
                if (excludeRemoved)
                    Objects.Add(exclude);
                return null;
            }
            if (Objects.Count == 1)
            {
                // When one object is left, it is returned without sorting. If exclude was the
                // other entry, this is the only non-excluded candidate.
                EnemyHealthManager onlyObject = Objects[0].GetComponent<EnemyHealthManager>();
                if (excludeRemoved)
                    Objects.Add(exclude);
                return onlyObject;
            }

            if (sortProportionally)
            {
                Objects.Sort((x, y) =>
                {
                    EnemyHealthManager healthX = x.GetComponent<EnemyHealthManager>();
                    EnemyHealthManager healthY = y.GetComponent<EnemyHealthManager>();
                    float percentageX = healthX.CurrentHealth / healthX.maxHealth;
                    float percentageY = healthY.CurrentHealth / healthY.maxHealth;
                    return percentageX.CompareTo(percentageY);
                });
            }
            else
            {
                Objects.Sort((x, y) => (x.GetComponent<EnemyHealthManager>().CurrentHealth).CompareTo(y.GetComponent<EnemyHealthManager>().CurrentHealth));
            }
            if (excludeRemoved)
                Objects.Add(exclude);
            return Objects[0].GetComponent<EnemyHealthManager>();
        }
    }

    /// <summary>
    /// Returns a snapshot array, so later changes to the category do not affect it. An unknown tag
    /// gives null without logging.
    /// </summary>
    public Transform[] GetObjectsByTag(string tag)
    {
        ObjectCategory category = GetCategory(tag);
        return category != null ? category.Objects.ToArray() : null;
    }

    public Transform[] GetObjectsWithinDistance(string tag, Vector3 targetPosition, float distance)
    {
        ObjectCategory category = GetCategory(tag);
        // An unknown tag gives an empty array, but a known and empty category gives null from the
        // category method.
        return category != null ? category.GetObjectsWithinDistance(targetPosition, distance) : new Transform[0];
    }

    public void DespawnActiveObjectsByTag(string tag)
    {
        ObjectCategory category = GetCategory(tag);
        if (category != null)
        {
            // Iterates the live list and does not clear it, unlike DespawnAllActiveObjects.
            category.Objects.ForEach(x => Singleton<PoolManager>.Instance.Despawn(x.gameObject, false));
        }
        else
        {
            Debug.LogWarning("Trying to despawn objects of a category that does not exist.");
        }
    }

    /// <summary>
    /// Walks each list from the end and catches missing or null references per entry, so one
    /// destroyed object does not stop the rest from despawning. Each list is cleared afterwards
    /// whatever happened.
    /// </summary>
    public void DespawnAllActiveObjects()
    {
        print("Despawning all active objects.");
        foreach (ObjectCategory category in objectCategories)
        {
            for (int i = category.Objects.Count - 1; i >= 0; i--)
            {
                try
                {
                    Singleton<PoolManager>.Instance.Despawn(category.Objects[i].gameObject, true);
                }
                catch (MissingReferenceException e)
                {
                    Debug.LogWarning(e.Message);
                }
                catch (System.NullReferenceException e)
                {
                    Debug.LogWarning(e.Message);
                }
            }
            category.Objects.Clear();
        }
    }

    public Transform GetClosestObjectByTag(string targetTag, Transform myTrans, bool onlyVisible = true)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category != null)
            return category.GetClosestObject(myTrans.position, onlyVisible); 
        else
        {
            Debug.LogError("No object category with the tag name " + targetTag + " could be found.");
        }        
        return null;
    }

    public EnemyHealthManager GetEnemyWithLeastHealth(Transform caller)
    {
        // The caller is passed as the excluded transform, so it is returned only if it is the sole
        // remaining enemy after exclusion, which cannot happen because that path returns null.
        ObjectCategory category = GetCategory("Enemy");
        if (category != null)
            return category.GetObjectWithLeastHealth(false, caller);
        else
        {
            Debug.LogError("No object category with the tag name Enemy could be found.");
        }
        return null;
    }

    public Transform GetEnemyWithMostHealth(bool findMaxHealth = false, EnemyHealthManager exclude = null)
    {
        ObjectCategory category = GetCategory("Enemy");
        if (category != null)
            return category.GetObjectWithMostHealth(findMaxHealth, exclude);
        else
        {
            Debug.LogError("No object category with the tag name Enemy could be found.");
        }
        return null;
    }

    public Formation GetOpenFormation()
    {
        ObjectCategory category = GetCategory("Enemy");
        if (category != null)
        {
            Transform[] potentialFormations = category.GetAvailableFormationEnemies();
            // Random.Range with integers excludes the upper bound, so the index lies between 0 and
            // Length−1 and each available formation is equally likely.
            return (potentialFormations == null || potentialFormations.Length == 0) ? null : potentialFormations[Random.Range(0, potentialFormations.Length)].GetComponent<Formation>();
        }
        else
        {
            Debug.LogError("No object category with the tag name Enemy could be found.");
        }
        return null;
    }

    /// <summary>
    /// Same as GetEnemyWithLeastHealth, but ranks by the ratio of current to maximum health.
    /// </summary>
    public EnemyHealthManager GetEnemyWithLeastProportionalHealth(Transform caller)
    {
        ObjectCategory category = GetCategory("Enemy");
        if (category != null)
            return category.GetObjectWithLeastHealth(true, caller);
        else
        {
            Debug.LogError("No object category with the tag name Enemy could be found.");
        }
        return null;

    }

    public Transform GetClosestObjectByTag(string targetTag, Transform myTrans, Transform ignoredObject)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category != null)
            return category.GetClosestObject(myTrans.position,ignoredObject);
        else
        {
            Debug.LogError("No object category with the tag name " + targetTag + " could be found.");
        }
        return null;
    }

    public Transform GetClosestObjectByTagWithinDistance(string targetTag, float distance, Vector3 position, Transform ignoredObject)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category != null)
            return category.GetClosestObjectWithinDistance(position,distance, ignoredObject);
        else
        {
            Debug.LogError("No object category with the tag name " + targetTag + " could be found.");
        }
        return null;
    }

    public Transform GetMissileTarget(string targetTag, Transform missileTransform)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category != null)
            return category.GetMissileTargetObject(missileTransform.forward, missileTransform.position);
        else
        {
            Debug.LogError("No object category with the tag name " + targetTag + " could be found.");
        }
        return null;
    }

    public Transform GetClosestObjectByTagAndAngle(string targetTag, Transform myTrans, Vector3 axis, out float ClosestObjectAngle)
    {
        // The out value must be assigned before the error path returns, so it starts at 0.
        ClosestObjectAngle = 0;
        ObjectCategory category = GetCategory(targetTag);
        if (category != null)
            return category.GetObjectAtClosestAngleComparedToAxis(axis, myTrans.position, out ClosestObjectAngle);
        else
        {
            Debug.LogError("No object category with the tag name " + targetTag+" could be found.");
        }
        return null;
    }

    public Transform GetClosestObjectByTagAndAngle(string targetTag, Transform myTrans, Vector3 axis)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category != null)
            return category.GetObjectAtClosestAngleComparedToAxis(axis, myTrans.position);
        else
        {
            Debug.LogError("No object category with the tag name " + targetTag + " could be found.");
        }
        return null;
    }

    /// <summary>
    /// The direction choice filters candidates by Y only, whatever axis is passed: Both keeps all
    /// entries, Positive keeps y ≥ target.y and Negative keeps y ≤ target.y. A linear scan then
    /// keeps the current winner unless Utility reports the candidate as closer to target along
    /// axis. An unhandled direction leaves the array empty, which returns null.
    /// </summary>
    public Transform GetClosestTransformAlongAxis(string targetTag, Transform target, Axis axis, AxisDirection direction = AxisDirection.Both)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        Transform[] potentialTarget = new Transform[0];
        switch (direction)
        {
            case AxisDirection.Both: potentialTarget = category.Objects.ToArray(); break;
            case AxisDirection.Positive: potentialTarget = GetAllTransformsAboveY(targetTag, target.position.y); break;
            case AxisDirection.Negative: potentialTarget = GetAllTransformsBelowY(targetTag, target.position.y); break;
            default: break;
        }
        if (potentialTarget.Length == 0)
            return null;
        Transform winner = potentialTarget[0];
        for (int i = 0; i < potentialTarget.Length; i++)
        {
            if (Utility.IsTransformACloserToTargetAlongAxis(target, winner, potentialTarget[i], axis))
                winner = potentialTarget[i];
        }
        return winner;
    }

    /// <summary>
    /// The comparisons are inclusive, so an object at exactly y appears in both the above and below
    /// results. The X variants behave the same way. An unknown tag returns null.
    /// </summary>
    public Transform[] GetAllTransformsAboveY(string targetTag, float y)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        return category.Objects.FindAll(trans => trans.position.y >= y).ToArray();
    }
    public Transform[] GetAllTransformsBelowY(string targetTag, float y)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        return category.Objects.FindAll(trans => trans.position.y <= y).ToArray();
    }

    public Transform[] GetAllTransformsPastX(string targetTag, float x)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        return category.Objects.FindAll(trans => trans.position.x >= x).ToArray();
    }

    public Transform[] GetAllTransformsBeforeX(string targetTag, float x)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        return category.Objects.FindAll(trans => trans.position.x <= x).ToArray();
    }

    /// <summary>
    /// Only objects at or left of origin (x ≤ origin.x) are candidates. A single candidate is
    /// returned before the direction filter, so direction is ignored in that case. Positive keeps y
    /// ≥ origin.y and Negative keeps y ≤ origin.y. Among the rest, the scan keeps whichever entry
    /// Utility judges closest to origin along Y.
    /// </summary>
    public Transform GetTorpedoTarget(string targetTag, Vector3 originPosition, AxisDirection direction)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        List<Transform> targets = category.Objects.FindAll(x => x.position.x <= originPosition.x);
        if (targets.Count == 0)
            return null;
        if (targets.Count == 1)
            return targets[0];
        if (direction == AxisDirection.Positive)
            targets = targets.FindAll(x => x.position.y >= originPosition.y);
        else if(direction == AxisDirection.Negative)
            targets = targets.FindAll(x => x.position.y <= originPosition.y);
        Transform closest = null;
        if (targets.Count == 0)
            closest = null;
        else if (targets.Count >= 1)
        {
            closest = targets[0];
            if (targets.Count > 1)
                for (int i = 0; i < targets.Count; i++)
                {
                    if (Utility.IsVectorACloserToPositionAlongAxis(originPosition, targets[i].position, closest.position, Axis.Y))
                        closest = targets[i];
                }
        }        
        return closest;
    }

    public Transform GetTorpedoTarget(string targetTag, Vector3 originPosition, float detectionRange, bool playerTorpedo = false)
    {
        ObjectCategory category = GetCategory(targetTag);
        if (category == null)
            return null;
        List<Transform> targets;
        // Non-player torpedoes look for objects at x ≤ origin, and player torpedoes look for x ≥
        // origin. Both require an absolute Y distance no greater than detectionRange, which is
        // inclusive.
        if (!playerTorpedo)
        {
            targets = category.Objects.FindAll(trans => trans.position.x <= originPosition.x
            && Mathf.Abs(Utility.GetYDistance(trans.position, originPosition)) <= detectionRange);
        }
        else
        {
            targets = category.Objects.FindAll(trans => trans.position.x >= originPosition.x
            && Mathf.Abs(Utility.GetYDistance(trans.position, originPosition)) <= detectionRange);
        }
        Transform closest = null;
        if (targets.Count == 1)
            closest = targets[0];
        else if (targets.Count > 1)
        {
            closest = targets[0];
            for (int i = 0; i < targets.Count; i++)
            {
                // The null checks skip destroyed entries during the scan, though targets[0] may
                // itself still be the null that seeds closest.
                if(targets[i]!=null && closest!=null)
                if (Utility.IsVectorACloserToPositionAlongAxis(originPosition, targets[i].position, closest.position, Axis.Y))
                    closest = targets[i];
            }
        }
        return closest;
    }

    /// <summary>
    /// Returns true only for a known category that is empty. An unknown tag returns false with a
    /// warning, so a misspelled tag never reads as "all dead".
    /// </summary>
    public bool AreAllObjectsDead(string objectTag)
    {
        ObjectCategory category = GetCategory(objectTag);
        if (category != null)
        {
            return category.Objects.Count == 0;
        }
        else
            Debug.LogWarning("No objects with tag " + objectTag + " listed in ActiveObjectManager.");
        return false;
    }

    /// <summary>
    /// Objects whose tag matches no category are silently ignored. Duplicates are not checked, so
    /// adding a transform twice registers it twice.
    /// </summary>
    public void AddObject(Transform objectTrans)
    {
        ObjectCategory objectCategory = GetCategory(objectTrans.tag);
        if (objectCategory != null)
            objectCategory.Objects.Add(objectTrans);
    }

    public void RemoveObject(Transform objectTrans)
    {
        ObjectCategory objectCategory = GetCategory(objectTrans.tag);
        // List.Remove drops only the first occurrence, so a duplicated registration leaves one
        // copy behind.
        if (objectCategory != null)
            objectCategory.Objects.Remove(objectTrans);
        else
        {
            Debug.LogWarning("Object category " + objectTrans.tag + " was not found! " + objectTrans.name);
        }
    }

    /// <summary>
    /// Linear scan using string.Equals, which compares ordinally. myTag must be non-null because
    /// the call is made on it.
    /// </summary>
    private ObjectCategory GetCategory(string myTag)
    {
        foreach (ObjectCategory category in objectCategories)
        {
            if (myTag.Equals(category.categoryTagName))
                return category;
        }
        return null;
    }
}
