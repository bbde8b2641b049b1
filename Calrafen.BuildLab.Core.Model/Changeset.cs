/*
 * Holds a changeset's id, its committer and the files it changed, and builds that model either
 * from a version-control client changeset or from a checkin event. Both factories fill
 * VersionedItems with Name, Folder and FullPath, and BuildType's trigger tests match against
 * FullPath.
 */
using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Calrafen.BuildLab.Core.Model
{
    public class Changeset
    {
        private int _id;
        private string _comitter;
        private List<VersionedItem> _versionedItemList = new List<VersionedItem>();

        public Changeset()
        { }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Comitter
        {
            get { return _comitter; }
            set { _comitter = value; }
        }

        public List<VersionedItem> VersionedItems
        {
            get { return _versionedItemList; }
            set { _versionedItemList = value; }
        }

        /// <summary>
        /// Only changes whose item is a file are kept, so folder changes never reach trigger
        /// matching.
        /// </summary>
        public static Changeset CreateFromObject(Microsoft.TeamFoundation.VersionControl.Client.Changeset changesetObject)
        {
            Changeset changeset = new Changeset();
            changeset.Id = changesetObject.ChangesetId;
            changeset.Comitter = changesetObject.Committer;

            // Add identified versioned items
            for (int i = 0; i < changesetObject.Changes.Length; i++)
            {
                if (changesetObject.Changes[i].Item.ItemType == Microsoft.TeamFoundation.VersionControl.Client.ItemType.File)
                {
                    VersionedItem vi = new VersionedItem();
                    // Splits ServerItem after its last '/'. For "$/Proj/src/a.cs", pos is 11, Name
                    // is "a.cs" and Folder is "$/Proj/src/" with its trailing slash. A path with
                    // no '/' gives pos 0, so Name is the whole path and Folder is empty.
                    int pos = changesetObject.Changes[i].Item.ServerItem.LastIndexOf('/') + 1;
                    vi.Name = changesetObject.Changes[i].Item.ServerItem.Substring(pos);
                    vi.Folder = changesetObject.Changes[i].Item.ServerItem.Substring(0, pos);
                    vi.FullPath = changesetObject.Changes[i].Item.ServerItem;
                    
                    changeset.VersionedItems.Add(vi);
                }
            }
            return changeset;
        }

        public static Changeset CreateFromEvent(CheckinEvent checkinEvent)
        {
            Changeset changeset = new Changeset();
            changeset.Id = checkinEvent.Number;
            changeset.Comitter = checkinEvent.Committer;

            foreach (ClientArtifact item in checkinEvent.Artifacts)
            {
                // Both tests are exact, case-sensitive string comparisons, and merge changes are
                // left out. Name and Folder are taken from the event as given, not split from the
                // path.
                if (item.ArtifactType == "VersionedItem" && item.ChangeType != "merge")
                {
                    VersionedItem vi = new VersionedItem();
                    vi.Name = item.Item;
                    vi.Folder = item.Folder;
                    vi.FullPath = item.ServerItem;

                    changeset.VersionedItems.Add(vi);
                }
            }
            return changeset;
        }

    }
}
