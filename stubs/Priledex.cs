// Stand-in for the maker's service library (storage, ads, achievements); ads, achievements and cloud sign-in are not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PriledexEntity
{
    public static class PriledexUnit
    {
        public static StorageService Storage { get; } = new StorageService();
        public static AdsService Ads { get; } = new AdsService();
        public static AchievementsService Achievements { get; } = new AchievementsService();
    }

    public enum StorageAdapterRequestResult { Success, Fail, Empty }

    public interface IStorageAdapter
    {
        void Save(object data);
        void Load<T>();
        event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnLoad;
    }

    public class StorageService
    {
        readonly Dictionary<Type, IStorageAdapter> adapters = new Dictionary<Type, IStorageAdapter>();

        public IStorageAdapter Current { get; private set; }
        public event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnSave = delegate { };

        public T GetAdapter<T>() where T : IStorageAdapter, new()
        {
            if (!adapters.TryGetValue(typeof(T), out IStorageAdapter adapter))
                adapters[typeof(T)] = adapter = new T();
            return (T)adapter;
        }

        public void SetCurrentAdapter<T>() where T : IStorageAdapter, new() => Current = GetAdapter<T>();

        internal void RaiseSave(IStorageAdapter adapter, StorageAdapterRequestResult result, object data) =>
            OnSave(adapter, result, data);
    }

    // Keeps the save as JSON in a file under Application.persistentDataPath.
    public abstract class FileStorageAdapter : IStorageAdapter
    {
        protected abstract string FileName { get; }
        string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        public event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnLoad = delegate { };

        public virtual void Save(object data)
        {
            try
            {
                File.WriteAllText(FilePath, JsonUtility.ToJson(data));
                PriledexUnit.Storage.RaiseSave(this, StorageAdapterRequestResult.Success, data);
            }
            catch (Exception e)
            {
                PriledexUnit.Storage.RaiseSave(this, StorageAdapterRequestResult.Fail, e.Message);
            }
        }

        public virtual void Load<T>() => ReadFile<T>();

        protected void ReadFile<T>()
        {
            StorageAdapterRequestResult result;
            object data = null;
            try
            {
                if (File.Exists(FilePath))
                {
                    data = JsonUtility.FromJson<T>(File.ReadAllText(FilePath));
                    result = StorageAdapterRequestResult.Success;
                }
                else result = StorageAdapterRequestResult.Empty;
            }
            catch (Exception e)
            {
                result = StorageAdapterRequestResult.Fail;
                data = e.Message;
            }
            OnLoad(this, result, data);
        }

        protected void RaiseLoad(StorageAdapterRequestResult result, object data) => OnLoad(this, result, data);
    }

    public class StandaloneEncryptedStorageAdapter : FileStorageAdapter
    {
        protected override string FileName => "save.json";
    }

    // Cloud sign-in and cloud save are not rebuilt: the "cloud" is a second file.
    public class GooglePlayStorageAdapter : FileStorageAdapter
    {
        protected override string FileName => "cloud-save.json";

        static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;

        public override void Save(object data)
        {
            if (Offline) PriledexUnit.Storage.RaiseSave(this, StorageAdapterRequestResult.Fail, "No connection");
            else base.Save(data);
        }

        public override void Load<T>()
        {
            Debug.Log("GooglePlay: signing in...");
            var runner = new GameObject("GooglePlaySignIn").AddComponent<PriledexRunner>();
            global::UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
            runner.StartCoroutine(runner.After(2f, () =>
            {
                if (Offline) RaiseLoad(StorageAdapterRequestResult.Fail, "No connection");
                else ReadFile<T>();
            }));
        }
    }

    // Hidden runner for the sign-in delay; destroys itself when done.
    public class PriledexRunner : MonoBehaviour
    {
        public IEnumerator After(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
            Destroy(gameObject);
        }
    }

    public class AdsService
    {
        public event Action<string> OnRewardObtain = delegate { };

        public void ShowRewardedVideo(string id)
        {
            Debug.Log($"Ads: rewarded video watched ({id})");
            OnRewardObtain(id);
        }

        public void ShowSkippableVideo() => Debug.Log("Ads: skippable video shown");

        public void ShowTimeBasedInterstitial() => Debug.Log("Ads: time-based interstitial shown");
    }

    public class AchievementsService
    {
        public AchievementsAdapter Current { get; } = new AchievementsAdapter();
    }

    // Keeps what it has recorded across starts, one identifier a line, in a file beside the save.
    public class AchievementsAdapter
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "achievements.txt");

        static List<string> Unlocked => File.Exists(FilePath) ? new List<string>(File.ReadAllLines(FilePath)) : new List<string>();

        public bool HasOwnGUI => true;

        public void UnlockAchievement(string id)
        {
            Debug.Log($"Achievements: unlocked {id}");
            if (!Unlocked.Contains(id)) File.AppendAllLines(FilePath, new[] { id });
        }

        public void ShowOwnGUI()
        {
            List<string> unlocked = Unlocked;
            Debug.Log("Achievements: " + (unlocked.Count == 0 ? "none" : string.Join(", ", unlocked)));
        }
    }
}
