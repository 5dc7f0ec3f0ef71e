using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Logic.Core;
using Logic.Serialization.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using NetworkFileTimeStamps = global::Core.Network.Core.NetworkFileTimeStamps;

namespace Logic.Serialization
{
    /// <summary>
    /// The save game: one JSON file holding
    /// { "version": n, "saveTime": utc, "&lt;propertyName&gt;": block, … }, a block per persistent
    /// (each block of an IPersistentMulti too), in the order of the persistents array. Blocks keep
    /// the type names of subclasses stored under a base type, and an object stored in several
    /// blocks is written once and restored as one object. The file is always written whole to a
    /// temporary file that then replaces the save, so a crash never leaves half a save behind.
    /// </summary>
    public class SaveGame
    {
        public enum LoadResult
        {
            Success,
            Failed,
            Skipped,
        }

        /// <summary>
        /// Raised after the first write of a save that did not exist before.
        /// </summary>
        public event OnSaveGameCreated onSaveGameCreated;

        /// <summary>
        /// True once the file was loaded or written.
        /// </summary>
        public bool isSaveGameExists { get; private set; }

        /// <summary>
        /// Writes happen only after a Load that did not fail, while the behaviour is Enabled.
        /// </summary>
        public bool isSaveEnabled
        {
            get { return state == State.Loaded && behaviour == SaveGameBehaviour.Enabled; }
        }

        /// <summary>
        /// persistents: the blocks, in save order. gameCore: the game they belong to; the file
        /// format itself does not need it.
        /// </summary>
        public SaveGame(string fullPath, IPersistent[] persistents, IGameCore gameCore)
        {
            this.fullPath = fullPath;
            this.persistents = persistents ?? new IPersistent[0];
        }

        /// <summary>
        /// A save bundled with the game (a demo level), read from its text asset; a missing asset
        /// loads as Skipped. It has no file, so it must not be written.
        /// </summary>
        public SaveGame(TextAsset bundledSave, IPersistent[] persistents, IGameCore gameCore)
            : this((string)null, persistents, gameCore)
        {
            this.bundledSave = bundledSave;
        }

        public static bool Exists(string fullPath)
        {
            return File.Exists(fullPath);
        }

        public LoadResult Load(bool logNewPersistentCreating, bool logWhenSourceIsNotFound, NetworkFileTimeStamps downloadedFileTimeStamps)
        {
            pending = Pending.None;

            if (bundledSave == null && !File.Exists(fullPath))
            {
                if (logWhenSourceIsNotFound)
                {
                    Debug.LogFormat("SaveGame: '{0}' not found, starting with default data.", fullPath);
                }

                isSaveGameExists = false;
                ForEachBlock(p => p.InitDefaultData());
                ForEachBlock(p => p.OnLoadSkipped());
                state = State.Loaded;
                return LoadResult.Skipped;
            }

            isSaveGameExists = true;

            JObject root;
            TimeSpan timePassedSinceSave;
            string error = ReadFile(downloadedFileTimeStamps, out root, out timePassedSinceSave);

            ForEachBlock(p => p.OnPreLoad());

            if (error != null)
            {
                return Fail(error);
            }

            var serializer = CreateSerializer();
            var accepted = new List<bool>();
            ForEachBlock(p =>
            {
                bool blockAccepted = false;
                var token = root[p.propertyName];
                if (token == null)
                {
                    if (logNewPersistentCreating)
                    {
                        Debug.LogFormat("SaveGame: no '{0}' block in the save, creating it with default data.", p.propertyName);
                    }
                    p.InitDefaultData();
                }
                else if (error == null)
                {
                    try
                    {
                        var value = token.Type == JTokenType.Null ? null : token.ToObject(p.propertyType, serializer);
                        blockAccepted = p.Deserialize(value);
                        if (!blockAccepted)
                        {
                            error = string.Format("block '{0}' was rejected", p.propertyName);
                        }
                    }
                    catch (Exception e)
                    {
                        error = string.Format("block '{0}' could not be read: {1}", p.propertyName, e.Message);
                    }
                }
                accepted.Add(blockAccepted);
            });

            if (error != null)
            {
                return Fail(error);
            }

            int index = 0;
            ForEachBlock(p => p.OnLoaded(accepted[index++]));
            ForEachBlock(p => p.OnPostLoad(timePassedSinceSave));

            state = State.Loaded;
            return LoadResult.Success;
        }

        /// <summary>
        /// Called every frame: writes when a save is scheduled and due, and saving is enabled.
        /// </summary>
        public void TrySave()
        {
            if (pending == Pending.None || !isSaveEnabled)
            {
                return;
            }

            if (pending == Pending.Soon && Time.realtimeSinceStartup < saveDueTime)
            {
                return;
            }

            Write();
        }

        public void ScheduleSave(ScheduledSaveType scheduledSaveType)
        {
            if (scheduledSaveType == ScheduledSaveType.SaveOnThisFrame)
            {
                pending = Pending.ThisFrame;
            }
            else if (pending == Pending.None)
            {
                // A later SaveSoon does not push the write further away.
                pending = Pending.Soon;
                saveDueTime = Time.realtimeSinceStartup + saveSoonDelay;
            }
        }

        public void ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour)
        {
            behaviour = saveGameBehaviour;
        }

        /// <summary>
        /// Runs performAction and writes the save at once. False when saving is not enabled (the
        /// action is not run), when the action reports failure, or when the write fails, in which
        /// case rollbackAction undoes the action. With onlyIfSaveQueued the write happens only if
        /// a save is scheduled once the action has run; otherwise the action alone succeeds.
        /// </summary>
        public bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction)
        {
            if (!isSaveEnabled)
            {
                return false;
            }

            if (!performAction())
            {
                return false;
            }

            if (onlyIfSaveQueued && pending == Pending.None)
            {
                return true;
            }

            if (Write())
            {
                return true;
            }

            if (rollbackAction != null)
            {
                rollbackAction();
            }
            return false;
        }

        // private

        enum State
        {
            NotLoaded,
            Loaded,
            Failed,
        }

        enum Pending
        {
            None,
            Soon,
            ThisFrame,
        }

        const string versionProperty = "version";
        const string saveTimeProperty = "saveTime";

        // Seconds between a SaveSoon request (or a failed write) and the write.
        const float saveSoonDelay = 3.0f;

        readonly string fullPath;
        readonly IPersistent[] persistents;
        readonly TextAsset bundledSave;

        State state = State.NotLoaded;
        SaveGameBehaviour behaviour = SaveGameBehaviour.Enabled;
        Pending pending = Pending.None;
        float saveDueTime;

        LoadResult Fail(string error)
        {
            Debug.LogErrorFormat("SaveGame: loading '{0}' failed: {1}", fullPath, error);

            // Nothing of the save is kept: every block starts over from default data, and the
            // save is never written over, so the file stays as it was.
            ForEachBlock(p => p.InitDefaultData());
            ForEachBlock(p => p.OnLoaded(false));
            state = State.Failed;
            return LoadResult.Failed;
        }

        /// <summary>
        /// Reads and checks the file; returns null when it is usable, else what is wrong with it.
        /// </summary>
        string ReadFile(NetworkFileTimeStamps downloadedFileTimeStamps, out JObject root, out TimeSpan timePassedSinceSave)
        {
            root = null;
            timePassedSinceSave = TimeSpan.Zero;

            try
            {
                var stream = bundledSave != null ? (Stream)new MemoryStream(bundledSave.bytes) : File.OpenRead(fullPath);
                using (var reader = new JsonTextReader(new StreamReader(stream, Encoding.UTF8)))
                {
                    // Strings stay strings here; each block's own types decide what is a date.
                    reader.DateParseHandling = DateParseHandling.None;
                    root = JObject.Load(reader);
                    if (reader.Read())
                    {
                        return "unexpected data after the end of the save";
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }

            var version = root[versionProperty];
            if (version == null || version.Type != JTokenType.Integer)
            {
                return "no version";
            }

            long versionValue = (long)version;
            if (versionValue < Data.Serialization.minSupportedSerializationVersion || versionValue > Data.Serialization.currentSerializationVersion)
            {
                return string.Format("version {0} is outside the supported range {1}..{2}", versionValue, Data.Serialization.minSupportedSerializationVersion, Data.Serialization.currentSerializationVersion);
            }

            DateTime saveTime;
            var saveTimeToken = root[saveTimeProperty];
            if (saveTimeToken == null || saveTimeToken.Type != JTokenType.String
                || !DateTime.TryParse((string)saveTimeToken, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out saveTime))
            {
                return "no save time";
            }

            timePassedSinceSave = TimePassedSince(saveTime, downloadedFileTimeStamps);
            return null;
        }

        /// <summary>
        /// Time since the save was written. For a save just downloaded from the server the server's
        /// clock is used, so neither the writing device's clock nor this one's can skew it.
        /// </summary>
        TimeSpan TimePassedSince(DateTime saveTime, NetworkFileTimeStamps downloaded)
        {
            var now = DateTime.UtcNow;
            TimeSpan result = now - saveTime;

            if (downloaded != null && downloaded.serverDownloadTime != DateTime.MinValue && downloaded.localDownloadTime != DateTime.MinValue
                && downloaded.serverSaveTime != DateTime.MinValue && File.GetLastWriteTimeUtc(fullPath) == downloaded.fileTime)
            {
                // The writing device's clock ran ahead of the server's by (clientSaveTime -
                // serverSaveTime) when it uploaded; without that time the upload time stands in.
                var saveTimeOnServer = downloaded.clientSaveTime != DateTime.MinValue
                    ? saveTime - (downloaded.clientSaveTime - downloaded.serverSaveTime)
                    : downloaded.serverSaveTime;
                result = (downloaded.serverDownloadTime - saveTimeOnServer) + (now - downloaded.localDownloadTime);
            }

            return result < TimeSpan.Zero ? TimeSpan.Zero : result;
        }

        /// <summary>
        /// Writes the whole save; false (logged, retried soon) when it could not be written.
        /// </summary>
        bool Write()
        {
            var tempPath = fullPath + ".tmp";
            try
            {
                var directory = Path.GetDirectoryName(fullPath);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var serializer = CreateSerializer();
                using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (var writer = new JsonTextWriter(new StreamWriter(stream, new UTF8Encoding(false))))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName(versionProperty);
                        writer.WriteValue(Data.Serialization.currentSerializationVersion);
                        writer.WritePropertyName(saveTimeProperty);
                        writer.WriteValue(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                        ForEachBlock(p =>
                        {
                            writer.WritePropertyName(p.propertyName);
                            serializer.Serialize(writer, p.Serialize(), p.propertyType);
                        });
                        writer.WriteEndObject();
                        writer.Flush();
                        stream.Flush(true);
                    }
                }

                File.Move(tempPath, fullPath, true);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("SaveGame: writing '{0}' failed: {1}", fullPath, e);
                try
                {
                    File.Delete(tempPath);
                }
                catch (Exception)
                {
                }

                pending = Pending.Soon;
                saveDueTime = Time.realtimeSinceStartup + saveSoonDelay;
                return false;
            }

            pending = Pending.None;

            if (!isSaveGameExists)
            {
                isSaveGameExists = true;
                if (onSaveGameCreated != null)
                {
                    onSaveGameCreated();
                }
            }
            return true;
        }

        /// <summary>
        /// Visits every block in save order: each persistent, and each block of a multi-block one.
        /// </summary>
        void ForEachBlock(Action<IPersistent> action)
        {
            foreach (var persistent in persistents)
            {
                var multi = persistent as IPersistentMulti;
                if (multi == null)
                {
                    action(persistent);
                    continue;
                }

                multi.Reset();
                do
                {
                    action(persistent);
                }
                while (multi.MoveNext());
                multi.Reset();
            }
        }

        /// <summary>
        /// A serializer for one whole read or write: its reference ids span all blocks.
        /// </summary>
        JsonSerializer CreateSerializer()
        {
            var references = new SharedReferenceResolver();
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ReferenceResolverProvider = () => references,
            };
            settings.Converters.Add(new EstateTypeJsonConverter());
            settings.Converters.Add(new ExerciseJsonConverter());
            return JsonSerializer.Create(settings);
        }

        /// <summary>
        /// Keeps reference ids for the lifetime of one serializer, across its calls (the default
        /// resolver forgets them after each call, which would split shared objects between blocks).
        /// </summary>
        class SharedReferenceResolver : IReferenceResolver
        {
            readonly Dictionary<string, object> objectsById = new Dictionary<string, object>();
            readonly Dictionary<object, string> idsByObject = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            int lastId;

            public object ResolveReference(object context, string reference)
            {
                object value;
                objectsById.TryGetValue(reference, out value);
                return value;
            }

            public string GetReference(object context, object value)
            {
                string id;
                if (!idsByObject.TryGetValue(value, out id))
                {
                    lastId++;
                    id = lastId.ToString(CultureInfo.InvariantCulture);
                    AddReference(context, id, value);
                }
                return id;
            }

            public bool IsReferenced(object context, object value)
            {
                return idsByObject.ContainsKey(value);
            }

            public void AddReference(object context, string reference, object value)
            {
                objectsById[reference] = value;
                idsByObject[value] = reference;
            }
        }
    }
}
