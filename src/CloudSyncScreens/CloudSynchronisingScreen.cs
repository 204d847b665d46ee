/*
 * Runs a cloud sync job behind the loading screen and then rebuilds the menu. InitialiseWithState
 * stores the job and must come before ActivateLoadingScreen. The start action clears the store and
 * roster grids, hides the tutorial, starts the job and steps it each frame in UpdateSyncJob. When
 * the job reports it is done, the loading screen is flagged finished. The second action reloads
 * the menu, resets its panels and restarts the ambient music.
 */
using System.Collections;
using UnityEngine;

namespace CloudSyncScreens
{
    /// <summary>
    /// A one-step job: its first Update applies the downloaded user data and returns false, which
    /// ends the job.
    /// </summary>
    public class SyncApplyDownloadedDataState : ISyncJob
    {
        public void Start()
        {
        }

        public bool Update()
        {
            User.Instance.ApplyDownloadedData();
            return false;
        }
    }

    public class CloudSynchronisingScreen : SingletonMonoBehaviour<CloudSynchronisingScreen>
    {
        private float m_ShownTime;
        private ISyncJob m_SyncJob;

        public void InitialiseWithState( ISyncJob lJob )
        {
            m_SyncJob = lJob;
        }

        public void ActivateLoadingScreen()
        {
            System.Action startAction = delegate ()
                {
                    if ( MenuUI.Instance != null )
                    {
                        MenuUI.Instance.StoreMenu.ClearGrid();
                        MenuUI.Instance.RosterMenu.ClearGrid();
                    }

                    if ( UI.Instance.TutorialPopup.enabled )
                    {
                        UI.Instance.TutorialPopup.HideMenu();
                    }

                    //Also start clouds syncing etc
                    UI.Instance.LoadingScreen.TweenLoadIcon();

                    // m_SyncJob is dereferenced here, so it must be non-null when this action
                    // runs.
                    Debug.Log( "Starting cloud sync state:" + m_SyncJob.GetType().Name );
                    m_SyncJob.Start();
                    StartCoroutine(UpdateSyncJob());
                };

            System.Action lCloudSyncAction = delegate ()
                {
                    GameController.Instance.LoadMenu();

                    if ( MenuUI.Instance != null )
                    {
                        //Ok set up reset the menu after sync etc, and reload this data
                        MenuUI.Instance.SetInviteButton();
                        ChangeScene.Instance.SetupMenuForRosterOpening();
                        MenuUI.Instance.StoreMenu.ReturnToMenuInactive();
                        MenuUI.Instance.RosterMenu.ReturnToMenuActive();
                        MenuUI.Instance.RosterMenu.gameObject.SetActive( true );
                        UI.Instance.StoreButton.Init();
                        MenuUI.Instance.m_CloudSynching = false;
                    }

                    // Any current ambient track is stopped before a new one may start. A new track
                    // plays only when the MusicActive setting is on.
                    if ( GameController.Instance.m_AmbientMusic != null )
                    {
                        GameController.Instance.m_AmbientMusic.Stop();
                    }
                    if ( User.Instance.GetBool( "MusicActive" ) )
                    {
                        GameController.Instance.m_AmbientMusic = FFPooledAudio.FFAudioPoolManager.Instance.Play( "AmbientMusic", "Roster", null );
                    }
                    Debug.Log( "CloudActionRequired is currently set to " + User.Instance.CloudActionRequired );
                    
                };

            UI.Instance.LoadingScreen.StartLoadScreenCheck( startAction, lCloudSyncAction );
        }

        IEnumerator UpdateSyncJob()
        {
            // Update is called once per frame until it returns false. The loop then drops the job
            // and sets m_LoadingDone.
            while ( m_SyncJob != null )
            {
                if ( !m_SyncJob.Update() )
                {
                    m_SyncJob = null;
                }

                yield return new WaitForEndOfFrame();
            }

            UI.Instance.LoadingScreen.m_LoadingDone = true;
        }
    }
}
