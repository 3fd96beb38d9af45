/*
 * Keeps the list of prize objects in the crane game and moves their poses between local physics
 * and network data. Prizes join the list through CreatePrizeObject, AddRandomPrize or
 * AddPrizeAtCenter, and the field prize holds the one most recently made by CreatePrizeObject.
 * GetPrizePoitions packs each tracked prize's ID, local position and Euler rotation into bytes,
 * and SetPrizePositions reads such bytes back, matching entries to tracked prizes by ID. For a
 * peeping user with an owner in the room, UpdateRun starts a new interpolation whenever the last
 * one has ended, and FixedUpdate advances it while the current prize is held kinematic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using System.Linq;
using UnityClassExtentions;
using Sound;

namespace AssemblyCSharp
{
    public class MainGamePrizeManager : UnityClassExtentions.SingletonMonoBehaviour<MainGamePrizeManager>
    {
        /// <summary>
        /// Half-width of the square drop area in AddRandomPrize: a random factor in [-1, 1] times 3
        /// gives an X or Z offset between -3 and 3.
        /// </summary>
        const float RandomRange = 3f;
        /// <summary>
        /// Y position at which AddRandomPrize places new prizes.
        /// </summary>
        const float DropHeight = 2.0f;

        /// <summary>
        /// Current prize, assigned by CreatePrizeObject and read by the lerping code, ToggleFigure,
        /// ToOutData and GetPrizeObject.
        /// </summary>
        [SerializeField]
        GameObject prize;
        [SerializeField]
        string jsonFilePath;
        [SerializeField]
        GameObject[] prizePrefabs;

        /// <summary>
        /// Cache subfolder name; StartRun joins it to the temporary cache path to form baseFolder.
        /// </summary>
        readonly string jsonDirectory = "PrizeJsonFiles";
        string baseFolder;

        /// <summary>
        /// Every prize this manager tracks; serialization, lerping, reset and removal all walk this
        /// list in order.
        /// </summary>
        List<PrizeObject> m_PrizeObjects = new List<PrizeObject>();

        /// <summary>
        /// Set by StartLerping and cleared by FixedUpdateLerping once the interpolation fraction
        /// reaches 1.
        /// </summary>
        bool m_nowLerping;
        float m_timeStartedLerping;
        /// <summary>
        /// Length of one interpolation in seconds; elapsed Time.time is divided by it, so 0.015 s
        /// elapsed gives a fraction of 0.5.
        /// </summary>
        float m_timeTakenDuringLerp = 0.03f;

        public override void StartRun()
        {
            base.StartRun();

            // CreateDirectory does nothing when the folder already exists, so repeated runs do not
            // fail.
            Directory.CreateDirectory(Path.Combine(Application.temporaryCachePath, jsonDirectory));

            baseFolder = Path.Combine(Application.temporaryCachePath, jsonDirectory);
        }

        public override void UpdateRun()
        {
            base.UpdateRun();
            UpdateLerping();
        }

        /// <summary>
        /// Returns false and does nothing while simulating, without a network manager, for a user
        /// who is not peeping, or with no owner in the room. Otherwise it returns true and, if no
        /// interpolation is running, starts one and makes the current prize kinematic so physics
        /// does not move it until FixedUpdateLerping releases it.
        /// </summary>
        public bool UpdateLerping()
        {
            if(MainGameSimulator.isSimulating)
                return false;

            if(MainGameManager.instance.m_networkManager == null)
                return false;

            if(false == MainGameManager.instance.m_networkManager.isPeepingUser)
                return false;

            if(PhotonUtil.GetOwner(PhotonNetwork.room) == null)
                return false;

            if(m_nowLerping)
                return true;

            StartLerping();
            prize.GetComponent<Rigidbody>().isKinematic = true;
            return true;
        }

        #region OLD UPDATE
        public void FixedUpdate()
        {
            FixedUpdateLerping();
        }

        /// <summary>
        /// Moves every tracked prize from its start pose toward its end pose by elapsed time over
        /// m_timeTakenDuringLerp. Vector3.Lerp and Quaternion.Lerp clamp the fraction to 1, so
        /// 0.045 s elapsed gives 1.5, the poses land exactly on the end, and the run stops.
        /// </summary>
        public void FixedUpdateLerping()
        {
            if(!m_nowLerping)
                return;
            
            float timeSinceStarted = Time.time - m_timeStartedLerping;
            float percentageComplete = timeSinceStarted / m_timeTakenDuringLerp;

            foreach(var prize in m_PrizeObjects)
            {
                prize.transform.position = Vector3.Lerp(prize.startPosition, prize.endPosition, percentageComplete);
                prize.transform.rotation = Quaternion.Lerp(prize.startRotation, prize.endRotation, percentageComplete);    
            }

            if(percentageComplete < 1f)
                return;
                    
            // Ends the run and hands the current prize back to physics; the next UpdateLerping
            // call starts another run.
            m_nowLerping = false;
            prize.GetComponent<Rigidbody>().isKinematic = false;
        }
        #endregion

        /// <summary>
        /// Base64 wrapper around GetPrizePoitions so the packed poses can travel as text;
        /// DeserializePrizePosition is its inverse.
        /// </summary>
        public string SerializePrizePosition()
        {
            return Convert.ToBase64String(GetPrizePoitions());
        }

        public void DeserializePrizePosition(string a_prize_location)
        {
            SetPrizePositions(Convert.FromBase64String(a_prize_location));
        }

        /// <summary>
        /// Builds one PrizePosition per tracked prize, in list order, from the MCranePrize prize_id
        /// and local transform; localEulerAngles come back in the 0 to 360 range. A prize whose
        /// m_MCranePrize is null makes this throw NullReferenceException.
        /// </summary>
        public byte[] GetPrizePoitions()
        {
            var position_array = new List<PrizePosition>();
            foreach(var prize in m_PrizeObjects)
            {
                PrizePosition l_positions = new PrizePosition();
                l_positions.m_ID = prize.m_MCranePrize.prize_id;
                l_positions.m_pos_x = prize.gameObject.transform.localPosition.x;
                l_positions.m_pos_y = prize.gameObject.transform.localPosition.y;
                l_positions.m_pos_z = prize.gameObject.transform.localPosition.z;
                l_positions.m_rot_x = prize.gameObject.transform.localEulerAngles.x;
                l_positions.m_rot_y = prize.gameObject.transform.localEulerAngles.y;
                l_positions.m_rot_z = prize.gameObject.transform.localEulerAngles.z;
                position_array.Add(l_positions);
            }

            MemoryStream stream = new MemoryStream();
            var binaryWriter = new System.IO.BinaryWriter(stream);

            PrizePosition.Write(binaryWriter, position_array);
            // MemoryStream.ToArray still returns the written bytes after Close, so closing first
            // loses nothing.
            stream.Close();

            return stream.ToArray();
        }

        // 非ホストのターンのみ使用
        public void SetPrizePositions(byte[] a_BinaryPrizePositions, bool fromPhoton = false)
        {
            // Decodes the list written by GetPrizePoitions and finds each entry's tracked prize by
            // prize ID with a linear search; entries whose ID matches no tracked prize are
            // skipped.
            MemoryStream stream = new MemoryStream(a_BinaryPrizePositions);
            var binaryRead = new System.IO.BinaryReader(stream);
            
            List<PrizePosition> prize_position_array;
            PrizePosition.Read(binaryRead, out prize_position_array);
            stream.Close();

            foreach(var prize_supply in prize_position_array)
            {
                PrizeObject prize = null;
                foreach(var existed_prize in m_PrizeObjects)
                {
                    if(prize_supply.m_ID == existed_prize.m_MCranePrize.prize_id)
                    {
                        prize = existed_prize;
                        break;
                    }
                }
                
                if(prize == null)
                    continue;
                
                // Without fromPhoton the pose goes straight onto the local transform; with it the
                // pose is only stored in deserializedPosition and deserializedRotation, leaving
                // the transform unchanged here.
                if(!fromPhoton)
                {
                    prize.gameObject.transform.localPosition = new Vector3(prize_supply.m_pos_x, prize_supply.m_pos_y, prize_supply.m_pos_z);
                    prize.gameObject.transform.localEulerAngles = new Vector3(prize_supply.m_rot_x, prize_supply.m_rot_y, prize_supply.m_rot_z);
                }

                if(fromPhoton)
                {
                    prize.deserializedPosition = new Vector3(prize_supply.m_pos_x, prize_supply.m_pos_y, prize_supply.m_pos_z);
                    prize.deserializedRotation = Quaternion.Euler(new Vector3(prize_supply.m_rot_x, prize_supply.m_rot_y, prize_supply.m_rot_z));
                }
            }
        }

        /// <summary>
        /// Flips the active state of the current prize only, not of the whole list.
        /// </summary>
        public void ToggleFigure()
        {
            if (prize.activeSelf)
            {
                prize.SetActive(false);
                return;
            }

            prize.SetActive(true);
        }

        /// <summary>
        /// Spawns prizePrefabs[index] at the world origin and tracks it; only a null array is
        /// rejected, so index must lie within the array.
        /// </summary>
        public void AddPrizeAtCenter(int index)
        {
            if (prizePrefabs == null)
            {
                throw new Exception("Prize prefabs cannot be empty...");
            }

            SoundManager.instance.PlaySE((int)SoundManager.SeIndex.CommonGetItem, true);

            GameObject l_prize = GameObject.Instantiate(prizePrefabs[index]);
            l_prize.transform.position = new Vector3(0, 0, 0);
            m_PrizeObjects.Add(l_prize.GetComponent<PrizeObject>());
        }

        /// <summary>
        /// Spawns a random prefab above a random point of the drop square and tracks it.
        /// </summary>
        public void AddRandomPrize()
        {
            if (prizePrefabs == null || prizePrefabs.Length == 0)
            {
                throw new Exception("Prize prefabs cannot be empty...");
            }

            SoundManager.instance.PlaySE((int)SoundManager.SeIndex.CommonGetItem, true);

            // Randomly instantiate one of the prize prefabs in this class...
            int index = UnityEngine.Random.Range(0, prizePrefabs.Length);

            // The int overload of Random.Range excludes its maximum, so index runs from 0 to
            // Length - 1.
            GameObject l_prize = GameObject.Instantiate(prizePrefabs[index]);

            float x = UnityEngine.Random.Range(-1.0f, 1.0f);
            float z = UnityEngine.Random.Range(-1.0f, 1.0f);

            // Example: x = 0.5 and z = -1 place the prize at (1.5, 2, -3).
            l_prize.transform.position = new Vector3(RandomRange * x, DropHeight, RandomRange * z);

            m_PrizeObjects.Add(l_prize.GetComponent<PrizeObject>());
        }

        /// <summary>
        /// Destroy removes the objects at the end of the frame, while the list is emptied at once,
        /// so the list holds no references to them afterwards.
        /// </summary>
        public void RemovePrizeObjects()
        {
            foreach (var curObject in this.m_PrizeObjects)
            {
                Destroy(curObject.gameObject);
            }

            this.m_PrizeObjects.Clear();
        }

        /// <summary>
        /// GameObjectにscriptをアタッチして扱う前提
        /// </summary>
        public PrizeObject CreatePrizeObject(GameObject prefab, MCranePrize a_MCranePrize = null)
        {
            // Returns null and creates nothing when the prefab is missing or has no PrizeObject on
            // its root.
            if(prefab == null)
                return null;

            if(prefab.GetComponent<PrizeObject>() == null)
                return null;

            var createdPrefab = GameObject.Instantiate(prefab);
            var prizeObject = createdPrefab.GetComponent<PrizeObject>();

            prizeObject.m_MCranePrize = a_MCranePrize;

            // The new prize starts inactive, motionless, kinematic and without colliders;
            // ResetPrizePosition or SetPrize later turn it back on.
            prizeObject.gameObject.SetActive(false);
            prizeObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
            prizeObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            prizeObject.GetComponent<Rigidbody>().isKinematic = true;
            prizeObject.SetAllColliderEnable(false);

            // The new prize becomes the current one used by the lerping code and ToOutData, and is
            // also appended to the list.
            prize = prizeObject.gameObject;
            m_PrizeObjects.Add(prizeObject);
            return prizeObject;
        }

        /// <summary>
        /// Packs the current prize's world position followed by its Euler rotation, in that order,
        /// through ByteUtill.VectorToByte.
        /// </summary>
        public byte[] ToOutData()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(ByteUtill.VectorToByte(prize.transform.position));
            bytes.AddRange(ByteUtill.VectorToByte(prize.transform.rotation.eulerAngles));

            return bytes.ToArray();
        }

        /// <summary>
        /// Returns true only when the property has both a public setter and a public getter;
        /// otherwise it logs an exception naming the missing accessor, checking the setter first,
        /// and returns false.
        /// </summary>
        private static bool IsPropertyPublic(PropertyInfo prop)
        {
            if (prop.CanWrite && prop.GetSetMethod() != null)
            {
                if (prop.CanRead && prop.GetGetMethod() != null)
                {
                    return true;
                }
                else
                {
                    Debug.LogException(new Exception(
                        string.Format("Desired property {0} has no public getter...", prop.Name)));
                }
            }
            else
            {
                Debug.LogException(new Exception(
                    string.Format("Desired property {0} has no public setter...", prop.Name)));
            }

            return false;
        }

        /// <summary>
        /// Records the start time for FixedUpdateLerping and lets each tracked prize run its own
        /// StartLerping before the first step.
        /// </summary>
        void StartLerping()
        {
            m_nowLerping = true;
            m_timeStartedLerping = Time.time;

            foreach(var prize in m_PrizeObjects)
            {
                prize.StartLerping();
            }
        }

        /// <summary>
        /// Reads the PrizeObject component of the current prize.
        /// </summary>
        public PrizeObject GetPrizeObject()
        {
            return prize.GetComponent<PrizeObject>();
        }

        /// <summary>
        /// Puts each prize back to the pose in its MCranePrize data when present, using world
        /// position and local rotation, then stops its motion, enables colliders and activates it;
        /// isKinematic is left as it was.
        /// </summary>
        public void ResetPrizePosition()
        {
            foreach(var prize in m_PrizeObjects)
            {
                if(prize.m_MCranePrize != null)
                {
                    prize.transform.position = prize.m_MCranePrize._pos;
                    prize.transform.localEulerAngles = prize.m_MCranePrize._rot;
                }

                prize.GetComponent<Rigidbody>().velocity = Vector3.zero;
                prize.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                prize.GetComponent<PrizeObject>().SetAllColliderEnable(true);
                prize.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Freezes each prize with zero velocity and kinematic on, enables its colliders, then
        /// shows or hides it according to isActive.
        /// </summary>
        public void SetPrize(bool isActive)
        {
            foreach(var prize in m_PrizeObjects)
            {
                prize.GetComponent<Rigidbody>().velocity = Vector3.zero;
                prize.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                prize.GetComponent<Rigidbody>().isKinematic = true;
                prize.GetComponent<PrizeObject>().SetAllColliderEnable(true);
                prize.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Reports the active state of the first tracked prize only; an empty list makes the index
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public bool IsActivePrize()
        {
            return m_PrizeObjects[0].gameObject.activeSelf;
        }
    }
}
