/*
 * Copies contacts, notes, bookmarks, calendar events, photos, videos, music and books from a
 * source DeviceManager to a target DeviceManager, and reports progress through one event per data
 * type. For each type, GetTransfer diffs the two devices into items missing on the target and
 * items already on both. The matching Transfer method adds the missing items over one or more
 * passes. All of them except TransferPhotos then handle the shared items according to
 * m_globalTransferStrategy, and ask the host through AskForTransferStrategyEvent while that
 * strategy is TST_ASK_EVERYTIME. A for-all answer is kept in that field, so it also governs later
 * items and later Transfer calls on the same instance. Media items are staged through the local
 * path from SetDataFilePath, so that path must be set before any photo, video, music or book
 * transfer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ContactsDataSimulate;
using NotesDataSimulate;
using BookmarksDataSimulate;
using CalendarsDataSimulate;
using PhotosDataSimulate;
using VideosDataSimulate;
using MusicsDataSimulate;
using IBooksDataSimulate;

namespace DeviceService
{
	/// <summary>
	/// Marked unsafe because it parses native list pointers returned by DeviceManager and builds an
	/// unmanaged track array for batch uploads. One instance carries the strategy and the stop flag
	/// for a whole session.
	/// </summary>
	public unsafe class DeviceTransfer
	{
		/// <summary>
		/// Raised once for each item already on both devices while the strategy is
		/// TST_ASK_EVERYTIME. The handler writes Strategy and StrategyIsForAll into the args, and
		/// the caller reads them back after the call returns.
		/// </summary>
		public delegate void AskForTransferStrategyEventHandler(object sender, AskForTransferStrategyArgs arg);
		/// <summary>
		/// The handler receives Progress as a fraction from 0 to 1, and Message as either an item
		/// name or a status key such as "get_transfer_contacts_done".
		/// </summary>
		public delegate void TransferProgressChangedEventHander(object sender, TransferProgressChangedArgs arg);

		/// <summary>
		/// Source device: items are read and media files are downloaded from it.
		/// </summary>
		private DeviceManager m_fromDeviceManager;
		/// <summary>
		/// Target device: items are added or uploaded to it, and its list is diffed against the
		/// source's list.
		/// </summary>
		private DeviceManager m_toDeviceManager;
		/// <summary>
		/// Local staging path passed to every Download, Upload and DeleteLocal call on both
		/// managers.
		/// </summary>
		private string m_dataFilePath;
		private string m_backupFilePath;
		/// <summary>
		/// Set to TST_ASK_EVERYTIME by the two-argument constructor and replaced whenever the host
		/// answers for all items. Under TST_SKIP_ALL, items already on the target are never touched
		/// and the early "nothing to do" exits apply.
		/// </summary>
		private TransferStrategy m_globalTransferStrategy;
		/// <summary>
		/// Checked before each item by every transfer loop. StopTransfer changes it from
		/// TS_PROCESSING to TS_STOP. No method here sets it back, so after a stop each Transfer
		/// method returns -3 at its first item unless the caller resets this public field.
		/// </summary>
		public TransferStatus m_transferStatus;

		/// <summary>
		/// Each of these fields is filled by the matching Prepare method with the items the source
		/// has and the target lacks.
		/// </summary>
		private ContactsData m_transferContactsData;
		private NotesData m_transferNotesData;
		private BookmarksData m_transferBookmarksData;
		private CalendarsData m_transferCalendarsData;
		private PhotosData m_transferPhotosData;
		private MusicsData m_transferMusicsData;
		private VideosData m_transferVideosData;
		private BooksData m_transferBooksData;

		/// <summary>
		/// Each event is raised only by SendProgress, chosen by the DataType it is given.
		/// TransferScheduleChangedEvent carries calendar progress.
		/// </summary>
		public event TransferProgressChangedEventHander TransferMusicChangedEvent;
		public event TransferProgressChangedEventHander TransferVideoChangedEvent;
		public event TransferProgressChangedEventHander TransferPhotoChangedEvent;
		public event TransferProgressChangedEventHander TransferiBookChangedEvent;
		public event TransferProgressChangedEventHander TransferContactsChangedEvent;
		public event TransferProgressChangedEventHander TransferNotesChangedEvent;
		public event TransferProgressChangedEventHander TransferScheduleChangedEvent;
		public event TransferProgressChangedEventHander TransferSafariBookMarkChangedEvent;
		/// <summary>
		/// Subscribed by the host to choose what happens to an item already on the target. With no
		/// subscriber, the args are read back exactly as they were constructed.
		/// </summary>
		public event AskForTransferStrategyEventHandler AskForTransferStrategyEvent;

		/// <summary>
		/// The "this." prefix is needed because the first parameter has the same name as the field.
		/// Without it, the assignment would write the parameter to itself and leave the field null.
		/// </summary>
		public DeviceTransfer(DeviceManager m_fromDeviceManager, DeviceManager toDeviceManager)
		{
			this.m_fromDeviceManager = m_fromDeviceManager;
			m_toDeviceManager = toDeviceManager;
			m_transferStatus = TransferStatus.TS_PROCESSING;
			m_globalTransferStrategy = TransferStrategy.TST_ASK_EVERYTIME;
		}

		/// <summary>
		/// Leaves every field at its default value. Only the two-argument constructor sets the
		/// devices, the status and the strategy.
		/// </summary>
		public DeviceTransfer()
		{
		}

		/// <summary>
		/// Changes the status only from TS_PROCESSING and returns false in any other state. The
		/// loops see the flag at their next per-item check, so an add or upload already in progress
		/// finishes first.
		/// </summary>
		public bool StopTransfer()
		{
			if (m_transferStatus == TransferStatus.TS_PROCESSING)
			{
				m_transferStatus = TransferStatus.TS_STOP;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Must be called before transferring photos, videos, music or books, because each
		/// download, upload and local delete receives this path.
		/// </summary>
		public void SetDataFilePath(string dataFilePath)
		{
			m_dataFilePath = dataFilePath;
		}

		public void SetBackupFilePath(string backupFilePath)
		{
			m_backupFilePath = backupFilePath;
		}

		/// <summary>
		/// Works out the contacts missing on the target and stores them in m_transferContactsData,
		/// as PrepareNotesData does. Returns 1 when contacts wait in it, otherwise -1.
		/// </summary>
		public ErrorCode PrepareContactsData()
		{
			ContactsData contactsData = new ContactsData();
			ContactsData contactsData1 = new ContactsData();
			// Both the source list and the target list come from GetContacts, and are parsed into
			// separate ContactsData objects before the subtraction.
			contactsData.Parse((int)m_fromDeviceManager.GetContacts());
			contactsData1.Parse((int)m_toDeviceManager.GetContacts());
			m_transferContactsData = contactsData.op_Subtraction(contactsData1);

			// The sign flip turns -1 into 1 when at least one contact is missing, so only two
			// values are ever returned.
			int errorCode = -1;
			if (m_transferContactsData.contacts.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Return values: -1 when nothing is missing under TST_SKIP_ALL; 1 when a later diff finds
		/// nothing left under TST_SKIP_ALL; -3 when stopped; -2 on every other path, including a
		/// normal finish under the other strategies.
		/// </summary>
		public ErrorCode TransferContacts()
		{
			ContactsData repeatContactsData = null;
			ContactsData noRepeatContactsData = null;
			ContactsData repeatContactsDataAgain = null;
			ContactsData noRepeatContactsDataAgain = null;

			// Reading and diffing the two devices is reported as 0 to 0.1. Item progress is then
			// mapped into the 0.1 to 0.9 band by value/max*0.8+0.1.
			SendProgress(DataType.DT_CONTACTS, 0.0, "get_transfer_contacts_doing");
			repeatContactsData = null;
			noRepeatContactsData = null;
			// Both ref lists are assigned inside GetTransferContacts even when it returns null, so
			// they are never null when their counts are read below.
			ContactsData transferContactsData = GetTransferContacts(ref repeatContactsData, ref noRepeatContactsData);
			SendProgress(DataType.DT_CONTACTS, 0.1, "get_transfer_contacts_done");

			// The early exit needs TST_SKIP_ALL. Under any other strategy a null result still goes
			// on to handle the contacts that already exist on the target.
			if (transferContactsData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				//no contacts need to be transfer
				SendProgress(DataType.DT_CONTACTS, 1.0, "no_transfer_contacts");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferContactsData == null)
			{//not to be transfered
				progressMax = 0;
			}
			else
			{
				progressMax = transferContactsData.contacts.Count;
			}
			double progressRepeat = repeatContactsData.contacts.Count;
			double progressNoRepeat = noRepeatContactsData.contacts.Count;

			// Under TST_SKIP_ALL, transferContactsData cannot be null here because that case
			// returned above, and the contacts already on the target are never processed, so only
			// the missing ones count. Otherwise both lists count. Example: 4 missing and 2 present
			// give a max of 6, so after 4 adds progress is 4/6*0.8+0.1, about 0.63.
			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferContactsData.contacts.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			// Makes up to three passes. After each pass the devices are diffed again, so any
			// contact whose add did not reach the target is tried again. The loop ends early when
			// the diff comes back null.
			int i = 1;
			while (transferContactsData != null && i <= 3)
			{
				foreach (Contact contact in transferContactsData.contacts)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_toDeviceManager.AddContact(contact.data) == 1)
					{
						// Capping at progressNoRepeat keeps a contact that is added again on a
						// retry pass from being counted twice. The missing-item share of progress
						// therefore never exceeds its own count.
						if (progressValue < progressNoRepeat)
						{
							progressValue += 1;
						}
						SendProgress(DataType.DT_CONTACTS, progressValue / progressMax * 0.8 + 0.1, contact.firstName + contact.middleName + contact.lastName);
					}
				}

				// Fresh locals receive the new diff, so repeatContactsData and
				// noRepeatContactsData keep the lists from the first diff. The repeat section
				// below works from that first list.
				repeatContactsDataAgain = null;
				noRepeatContactsDataAgain = null;

				transferContactsData = GetTransferContacts(ref repeatContactsDataAgain, ref noRepeatContactsDataAgain);
				// Under any other strategy, a null diff ends the while loop through its condition,
				// and control moves on to the repeat section.
				if (transferContactsData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
				{
					//no need to be transfered
					SendProgress(DataType.DT_CONTACTS, 1.0, "");
					return (ErrorCode)1;
				}
				i++;
			}

			// Handles contacts that were on both devices at the first diff. Each one is either
			// added again or skipped, depending on the strategy.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (Contact contact in repeatContactsData.contacts)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					// A for-all answer becomes the global strategy and is applied by the switch
					// below. A one-off answer is applied here. TST_NORMAL adds the contact anyway,
					// TST_CONFLICT_SKIP only advances progress, and any other value leaves the
					// contact alone.
					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_communicationdata_contacts";
						askForTransferStrategyArgs.DataName = contact.firstName + contact.middleName + contact.lastName;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_toDeviceManager.AddContact(contact.data) == 1)
								{
									progressValue += 1;
									SendProgress(DataType.DT_CONTACTS, progressValue / progressMax * 0.8 + 0.1, contact.firstName + contact.middleName + contact.lastName);
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								// Skipping still takes 100 ms and still advances progress, so a
								// skipped contact counts toward progressMax exactly as an added
								// one does.
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_CONTACTS, progressValue / progressMax * 0.8 + 0.1, contact.firstName + contact.middleName + contact.lastName);
								break;
							default:
								break;
							}
						}
					}

					// After a one-off answer the global strategy is still TST_ASK_EVERYTIME and
					// falls to the default case. This switch therefore acts only when a for-all
					// answer was given or the strategy was already fixed, so each contact is
					// handled once.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_toDeviceManager.AddContact(contact.data) == 1)
						{
							progressValue += 1;
							SendProgress(DataType.DT_CONTACTS, progressValue / progressMax * 0.8 + 0.1, contact.firstName + contact.middleName + contact.lastName);
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_CONTACTS, progressValue / progressMax * 0.8 + 0.1, contact.firstName + contact.middleName + contact.lastName);
						break;
					default:
						break;
					}
				}
			}

			// Reached after the repeat section, or after three passes under TST_SKIP_ALL that
			// still left contacts missing.
			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Reads both devices afresh on each call. Example: if the source has A, B and C and the
		/// target has B, noRepeat becomes A and C, repeat becomes B, and A and C are returned.
		/// </summary>
		public ContactsData GetTransferContacts(ref ContactsData repeatContactsData, ref ContactsData noRepeatContactsData)
		{
			ContactsData fromContactsData = new ContactsData();
			ContactsData toContactsData = new ContactsData();
			ContactsData transferContactsData;

			sbyte* fromData = m_fromDeviceManager.GetContacts();
			fromContactsData.Parse((int)fromData);

			sbyte* toData = m_toDeviceManager.GetContacts();
			toContactsData.Parse((int)toData);

			transferContactsData = fromContactsData.op_Subtraction(toContactsData);

			noRepeatContactsData = transferContactsData;
			// Subtracting the missing items from the full source list leaves the source items that
			// the target already has.
			repeatContactsData = fromContactsData.op_Subtraction(transferContactsData);

			// Returns null instead of an empty list, which is how the Transfer loops detect that
			// nothing is left to add.
			if (noRepeatContactsData.contacts.Count <= 0)
			{
				return null;
			}
			return noRepeatContactsData;
		}

		/// <summary>
		/// Reports 0, 0.01, 0.02 and 0.1 on the notes event as each read and the diff finish, then
		/// returns 1 if any note is missing on the target and -1 if none is.
		/// </summary>
		public ErrorCode PrepareNotesData()
		{
			NotesData notesData = new NotesData();
			NotesData notesData1 = new NotesData();

			SendProgress(DataType.DT_COMMUNICATION_NOTES, 0.0, "");
			sbyte* fromData = m_fromDeviceManager.GetNotes();
			notesData.Parse((Notes*)fromData);
			SendProgress(DataType.DT_COMMUNICATION_NOTES, 0.01, "");

			sbyte* toData = m_toDeviceManager.GetNotes();
			notesData1.Parse((Notes*)toData);
			SendProgress(DataType.DT_COMMUNICATION_NOTES, 0.02, "");

			m_transferNotesData = notesData.op_Subtraction(notesData1);
			SendProgress(DataType.DT_COMMUNICATION_NOTES, 0.1, "");

			// The sign flip turns -1 into 1 only when the diff holds at least one note.
			int errorCode = -1;
			if (m_transferNotesData.notes.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Follows the same flow and return values as TransferContacts: up to three add passes for
		/// missing notes, then strategy handling for notes already on the target. Each note is
		/// identified by its subject in progress messages and in questions to the host.
		/// </summary>
		public ErrorCode TransferNotes()
		{
			NotesData repeatNotesData = null;
			NotesData noRepeatNotesData = null;
			NotesData repeatNotesDataAgain = null;
			NotesData noRepeatNotesDataAgain = null;

			SendProgress(DataType.DT_COMMUNICATION_NOTES, 0.0, "get_transfer_notes_doing");
			repeatNotesData = null;
			noRepeatNotesData = null;
			NotesData transferNotesData = GetTransferNotes(ref repeatNotesData, ref noRepeatNotesData);
			SendProgress(DataType.DT_COMMUNICATION_NOTES, 0.1, "get_transfer_notes_done");

			// Stops early only under TST_SKIP_ALL. Under other strategies, notes already on the
			// target may still need handling.
			if (transferNotesData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				//no notes need to be transfer
				SendProgress(DataType.DT_COMMUNICATION_NOTES, 1.0, "no_transfer_notes");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferNotesData == null)
			{
				progressMax = 0;
			}
			else
			{
				progressMax = transferNotesData.notes.Count;
			}
			double progressRepeat = repeatNotesData.notes.Count;
			double progressNoRepeat = noRepeatNotesData.notes.Count;

			// Example: 3 missing notes and 1 existing note under TST_ASK_EVERYTIME give a max of
			// 4. Progress reaches 3/4*0.8+0.1 = 0.7 after the first pass, and 0.9 once the
			// existing note is handled.
			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferNotesData.notes.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			int i = 1;

			// Each pass re-reads both devices through GetTransferNotes, so a note whose AddNote
			// failed stays in the list for up to two more tries.
			while (transferNotesData != null && i <= 3)
			{
				foreach (Note note in transferNotesData.notes)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_toDeviceManager.AddNote(note.data) == 1)
					{
						// Keeps retry passes from pushing progress past the number of notes that
						// were missing at the start.
						if (progressValue < progressNoRepeat)
						{
							progressValue += 1;
						}
						SendProgress(DataType.DT_COMMUNICATION_NOTES, progressValue / progressMax * 0.8 + 0.1, note.subject);
					}
				}

				repeatNotesDataAgain = null;
				noRepeatNotesDataAgain = null;

				// The new diff goes into separate locals, so repeatNotesData still lists the notes
				// found on both devices at the start.
				transferNotesData = GetTransferNotes(ref repeatNotesDataAgain, ref noRepeatNotesDataAgain);
				if (transferNotesData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
				{
					//no need to be transfered
					SendProgress(DataType.DT_COMMUNICATION_NOTES, 1.0, "");
					return (ErrorCode)1;
				}
				i++;
			}

			// Skipped under TST_SKIP_ALL. Any other strategy reaches here even when no note was
			// missing.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (Note note in repeatNotesData.notes)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					// A one-off answer is applied to this note only. A for-all answer is stored
					// and applied by the switch below, and it also holds for later data types.
					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_personaldata_notes";
						askForTransferStrategyArgs.DataName = note.subject;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							// With no default case, any answer other than these two leaves the
							// note untouched and does not advance progress.
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_toDeviceManager.AddNote(note.data) == 1)
								{
									progressValue += 1;
									SendProgress(DataType.DT_COMMUNICATION_NOTES, progressValue / progressMax * 0.8 + 0.1, note.subject);
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_COMMUNICATION_NOTES, progressValue / progressMax * 0.8 + 0.1, note.subject);
								break;
							}
						}
					}

					// This switch acts only when the global strategy is fixed, because after a
					// one-off answer it is still TST_ASK_EVERYTIME and matches no case.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_toDeviceManager.AddNote(note.data) == 1)
						{
							progressValue += 1;
							SendProgress(DataType.DT_COMMUNICATION_NOTES, progressValue / progressMax * 0.8 + 0.1, note.subject);
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_COMMUNICATION_NOTES, progressValue / progressMax * 0.8 + 0.1, note.subject);
						break;
					}
				}
			}

			// Returned after the repeat section, or after three passes under TST_SKIP_ALL that
			// still left notes missing.
			return (ErrorCode)(-2);
		}

		/// <summary>
		/// noRepeat receives the source notes absent from the target and repeat receives those the
		/// target already has. Both are assigned before the null check.
		/// </summary>
		public NotesData GetTransferNotes(ref NotesData repeatNotesData, ref NotesData noRepeatNotesData)
		{
			NotesData fromNotesData = new NotesData();
			NotesData toNotesData = new NotesData();
			NotesData transferNotesData;

			sbyte* fromData = m_fromDeviceManager.GetNotes();
			fromNotesData.Parse((Notes*)fromData);

			sbyte* toData = m_toDeviceManager.GetNotes();
			toNotesData.Parse((Notes*)toData);

			transferNotesData = fromNotesData.op_Subtraction(toNotesData);

			noRepeatNotesData = transferNotesData;
			repeatNotesData = fromNotesData.op_Subtraction(transferNotesData);

			// An empty diff comes back as null, which ends the retry loop in TransferNotes.
			if (noRepeatNotesData.notes.Count <= 0)
			{
				return null;
			}
			return noRepeatNotesData;
		}

		/// <summary>
		/// Stores the bookmarks missing on the target in m_transferBookmarksData. Returns 1 when
		/// there are any, otherwise -1.
		/// </summary>
		public ErrorCode PrepareBookmarksData()
		{
			BookmarksData bookmarksData = new BookmarksData();
			BookmarksData bookmarksData1 = new BookmarksData();
			// Both bookmark lists come from the managers as raw pointers and are parsed before
			// they are subtracted.
			bookmarksData.Parse((Bookmarks*)m_fromDeviceManager.GetBookmarks());
			bookmarksData1.Parse((Bookmarks*)m_toDeviceManager.GetBookmarks());
			m_transferBookmarksData = bookmarksData.op_Subtraction(bookmarksData1);

			// The sign flip yields 1 only when at least one bookmark is missing on the target.
			int errorCode = -1;
			if (m_transferBookmarksData.bookmarks.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Mirrors TransferContacts for bookmarks, using the bookmark's name in messages and
		/// questions. The return values are the same: -1, 1, -3 or -2.
		/// </summary>
		public ErrorCode TransferBookmarks()
		{
			BookmarksData repeatBookmarksData = null;
			BookmarksData noRepeatBookmarksData = null;
			BookmarksData repeatBookmarksDataAgain = null;
			BookmarksData noRepeatBookmarksDataAgain = null;

			SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, 0.0, "get_transfer_bookmarks_doing");
			repeatBookmarksData = null;
			noRepeatBookmarksData = null;
			BookmarksData transferBookmarksData = GetTransferBookmarks(ref repeatBookmarksData, ref noRepeatBookmarksData);
			SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, 0.1, "get_transfer_bookmarks_done");

			// Without TST_SKIP_ALL, an empty diff still leads on to the bookmarks that are already
			// on the target.
			if (transferBookmarksData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				//no bookmarks need to be transfer
				SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, 1.0, "no_transfer_bookmarks");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferBookmarksData == null)
			{
				progressMax = 0;
			}
			else
			{
				progressMax = transferBookmarksData.bookmarks.Count;
			}
			double progressRepeat = repeatBookmarksData.bookmarks.Count;
			double progressNoRepeat = noRepeatBookmarksData.bookmarks.Count;

			// Under TST_SKIP_ALL only missing bookmarks count toward the max, because shared ones
			// are never touched. Example: 5 missing and 0 shared give 5, so each add moves
			// progress by 0.16.
			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferBookmarksData.bookmarks.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			int i = 1;

			// Up to three passes, each re-diffing the devices, so bookmarks whose add failed are
			// retried.
			while (transferBookmarksData != null && i <= 3)
			{
				foreach (Bookmark bookmark in transferBookmarksData.bookmarks)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_toDeviceManager.AddBookmark(bookmark.data) == 1)
					{
						// Progress for missing bookmarks stops at their original count, however
						// many retry passes succeed.
						if (progressValue < progressNoRepeat)
						{
							progressValue += 1;
						}
						SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, progressValue / progressMax * 0.8 + 0.1, bookmark.name);
					}
				}

				repeatBookmarksDataAgain = null;
				noRepeatBookmarksDataAgain = null;

				// The first diff's repeat list stays in repeatBookmarksData because this call
				// writes to separate locals.
				transferBookmarksData = GetTransferBookmarks(ref repeatBookmarksDataAgain, ref noRepeatBookmarksDataAgain);
				if (transferBookmarksData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
				{
					//no need to be transfered
					SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, 1.0, "");
					return (ErrorCode)1;
				}
				i++;
			}

			// Runs for every strategy except TST_SKIP_ALL, over the bookmarks that were on both
			// devices at the first diff.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (Bookmark bookmark in repeatBookmarksData.bookmarks)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					// The host's answer either applies to this bookmark alone or becomes the
					// global strategy, which the switch below then applies.
					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_personaldata_safariremarks";
						askForTransferStrategyArgs.DataName = bookmark.name;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							// Answers other than TST_NORMAL and TST_CONFLICT_SKIP fall through
							// without changing the device or the progress.
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_toDeviceManager.AddBookmark(bookmark.data) == 1)
								{
									progressValue += 1;
									SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, progressValue / progressMax * 0.8 + 0.1, bookmark.name);
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, progressValue / progressMax * 0.8 + 0.1, bookmark.name);
								break;
							}
						}
					}

					// Because a one-off answer leaves the global strategy at TST_ASK_EVERYTIME,
					// only one of the two switches acts on a given bookmark.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_toDeviceManager.AddBookmark(bookmark.data) == 1)
						{
							progressValue += 1;
							SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, progressValue / progressMax * 0.8 + 0.1, bookmark.name);
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS, progressValue / progressMax * 0.8 + 0.1, bookmark.name);
						break;
					}
				}
			}

			// The closing value for every path that neither stopped nor exited early under
			// TST_SKIP_ALL.
			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Re-reads both devices on each call, so retry passes see bookmarks added earlier. Both
		/// ref lists are assigned before the emptiness check.
		/// </summary>
		public BookmarksData GetTransferBookmarks(ref BookmarksData repeatBookmarksData, ref BookmarksData noRepeatBookmarksData)
		{
			BookmarksData fromBookmarksData = new BookmarksData();
			BookmarksData toBookmarksData = new BookmarksData();
			BookmarksData transferBookmarksData;

			sbyte* fromData = m_fromDeviceManager.GetBookmarks();
			fromBookmarksData.Parse((Bookmarks*)fromData);

			sbyte* toData = m_toDeviceManager.GetBookmarks();
			toBookmarksData.Parse((Bookmarks*)toData);

			transferBookmarksData = fromBookmarksData.op_Subtraction(toBookmarksData);

			noRepeatBookmarksData = transferBookmarksData;
			repeatBookmarksData = fromBookmarksData.op_Subtraction(transferBookmarksData);

			if (noRepeatBookmarksData.bookmarks.Count <= 0)
			{
				return null;
			}
			return noRepeatBookmarksData;
		}

		/// <summary>
		/// Reports 0, 0.01, 0.02 and 0.1 on the schedule event. The result depends on the calendars
		/// in the diff, not on their events: 1 when there is at least one calendar, otherwise -1.
		/// </summary>
		public ErrorCode PrepareCalendarsData()
		{
			CalendarsData calendarData = new CalendarsData();
			CalendarsData calendarData1 = new CalendarsData();

			SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 0.0, "");
			sbyte* fromData = m_fromDeviceManager.GetCalendars();
			calendarData.Parse((Calendarks*)fromData);
			SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 0.01, "");

			sbyte* toData = m_toDeviceManager.GetCalendars();
			calendarData1.Parse((Calendarks*)toData);
			SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 0.02, "");

			m_transferCalendarsData = calendarData.op_Subtraction(calendarData1);
			SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 0.1, "");

			int errorCode = -1;
			if (m_transferCalendarsData.calendars.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Follows TransferContacts, with two differences. The counts and the adds work on calendar
		/// events. A diff that comes back null on a retry pass also returns 1 under
		/// TST_CONFLICT_SKIP.
		/// </summary>
		public ErrorCode TransferCalendars()
		{
			CalendarsData repeatCalendarsData = null;
			CalendarsData noRepeatCalendarsData = null;
			CalendarsData repeatCalendarsDataAgain = null;
			CalendarsData noRepeatCalendarsDataAgain = null;

			SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 0.0, "get_transfer_calendars_doing");
			repeatCalendarsData = null;
			noRepeatCalendarsData = null;

			CalendarsData transferCalendarsData = GetTransferCalendars(ref repeatCalendarsData, ref noRepeatCalendarsData);
			SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 0.1, "get_transfer_calendars_done");

			// The second clause is evaluated only when the first is false, and under TST_SKIP_ALL
			// that means transferCalendarsData is non-null, so there is an object to read
			// events.Count from.
			if ((transferCalendarsData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL) ||
				(m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL && transferCalendarsData.events.Count <= 0))
			{
				//no calendars need to be transfer
				SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 1.0, "no_transfer_calendars");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferCalendarsData == null)
			{
				progressMax = 0;
			}
			else
			{
				progressMax = transferCalendarsData.events.Count;
			}
			double progressRepeat = repeatCalendarsData.events.Count;
			double progressNoRepeat = noRepeatCalendarsData.events.Count;

			// Example: 2 missing events and 3 shared events under TST_NORMAL give a max of 5.
			// After the first pass progress is 2/5*0.8+0.1 = 0.42.
			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferCalendarsData.events.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			int i = 1;

			// Up to three passes of AddCalendars over the events missing on the target, re-diffing
			// after each pass.
			while (transferCalendarsData != null && i <= 3)
			{
				foreach (CalendarEvent calendarEvent in transferCalendarsData.events)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_toDeviceManager.AddCalendars(calendarEvent.data) == 1)
					{
						// The cap stops retry passes from counting an event twice.
						if (progressValue < progressNoRepeat)
						{
							progressValue += 1;
						}
						SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, progressValue / progressMax * 0.8 + 0.1, calendarEvent.summary);
					}
				}

				repeatCalendarsDataAgain = null;
				noRepeatCalendarsDataAgain = null;

				transferCalendarsData = GetTransferCalendars(ref repeatCalendarsDataAgain, ref noRepeatCalendarsDataAgain);
				// Under TST_CONFLICT_SKIP, the repeat section would only pause and advance
				// progress without writing anything. Ending here with 1 therefore leaves the
				// target unchanged.
				if (transferCalendarsData == null &&
					(m_globalTransferStrategy == TransferStrategy.TST_CONFLICT_SKIP || m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL))
				{
					//no need to be transfered
					SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, 1.0, "");
					return (ErrorCode)1;
				}
				i++;
			}

			// Handles the events that were on both devices at the first diff, using the same ask,
			// per-item and global-strategy logic as the other types.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (CalendarEvent calendarEvent in repeatCalendarsData.events)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_personaldata_schedules";
						askForTransferStrategyArgs.DataName = calendarEvent.summary;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							// A one-off TST_NORMAL adds the event again. TST_CONFLICT_SKIP only
							// counts it. Other answers do nothing.
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_toDeviceManager.AddCalendars(calendarEvent.data) == 1)
								{
									progressValue += 1;
									SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, progressValue / progressMax * 0.8 + 0.1, calendarEvent.summary);
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, progressValue / progressMax * 0.8 + 0.1, calendarEvent.summary);
								break;
							}
						}
					}

					// This switch acts only after a for-all answer or when the strategy was
					// already fixed, because a one-off answer leaves TST_ASK_EVERYTIME in place.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_toDeviceManager.AddCalendars(calendarEvent.data) == 1)
						{
							progressValue += 1;
							SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, progressValue / progressMax * 0.8 + 0.1, calendarEvent.summary);
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_PERSONALDATA_SCHEDULE, progressValue / progressMax * 0.8 + 0.1, calendarEvent.summary);
						break;
					}
				}
			}

			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Returns null when the diff holds no calendars, or holds calendars but no events. In
		/// either case the Transfer loop sees nothing left to add. Both ref lists are always
		/// assigned first.
		/// </summary>
		public CalendarsData GetTransferCalendars(ref CalendarsData repeatCalendarsData, ref CalendarsData noRepeatCalendarsData)
		{
			CalendarsData fromCalendarsData = new CalendarsData();
			CalendarsData toCalendarsData = new CalendarsData();
			CalendarsData transferCalendarsData;

			sbyte* fromData = m_fromDeviceManager.GetCalendars();
			fromCalendarsData.Parse((Calendarks*)fromData);

			sbyte* toData = m_toDeviceManager.GetCalendars();
			toCalendarsData.Parse((Calendarks*)toData);

			transferCalendarsData = fromCalendarsData.op_Subtraction(toCalendarsData);

			noRepeatCalendarsData = transferCalendarsData;
			repeatCalendarsData = fromCalendarsData.op_Subtraction(transferCalendarsData);

			if (noRepeatCalendarsData.calendars.Count <= 0)
			{
				return null;
			}

			if (noRepeatCalendarsData.events.Count <= 0)
			{
				return null;
			}

			return noRepeatCalendarsData;
		}

		/// <summary>
		/// Returns FAIL without reading either device.
		/// </summary>
		public ErrorCode PrepareVoiceMemoData()
		{
			return ErrorCode.FAIL;
		}

		/// <summary>
		/// Returns FAIL without writing to the target.
		/// </summary>
		public ErrorCode TransferVoiceMemo()
		{
			return ErrorCode.FAIL;
		}

		/// <summary>
		/// Takes both photo lists from GetAllPhotos(false) and stores the photos the target lacks.
		/// Returns 1 if there are any, otherwise -1.
		/// </summary>
		public ErrorCode PreparePhotosData()
		{
			PhotosData fromDevicePhotosData = new PhotosData();
			PhotosData toDevicePhotosData = new PhotosData();
			PhotosData transferPhotosData;

			sbyte* fromData = m_fromDeviceManager.GetAllPhotos(false);
			fromDevicePhotosData.Parse((PhotoInfo*)fromData);

			sbyte* toData = m_toDeviceManager.GetAllPhotos(false);
			toDevicePhotosData.Parse((PhotoInfo*)toData);

			transferPhotosData = fromDevicePhotosData.op_Subtraction(toDevicePhotosData);
			m_transferPhotosData = transferPhotosData;

			int errorCode = -1;
			if (transferPhotosData.photos.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Ignores the strategy and the host's answers, and handles only the photos missing on the
		/// target. Each photo is downloaded to m_dataFilePath, uploaded, and then its local copy is
		/// deleted. Returns -1 when nothing is missing, 1 once every photo has gone through, -3
		/// when stopped, and -2 if failures remain after the third pass.
		/// </summary>
		public ErrorCode TransferPhotos()
		{
			PhotosData repeatPhotosData = null;
			PhotosData noRepeatPhotosData = null;

			SendProgress(DataType.DT_MEDIADATA_PHOTOS, 0.0, "get_transfer_photos_doing");
			repeatPhotosData = null;
			noRepeatPhotosData = null;

			PhotosData transferPhotosData = GetTransferPhotos(ref repeatPhotosData, ref noRepeatPhotosData);
			SendProgress(DataType.DT_MEDIADATA_PHOTOS, 0.1, "get_transfer_photos_done");

			// Unlike the other types, this exit does not depend on the strategy. Photos already on
			// the target are never handled.
			if (transferPhotosData == null || transferPhotosData.photos.Count <= 0)
			{
				SendProgress(DataType.DT_MEDIADATA_PHOTOS, 1.0, "no_transfer_photos");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			// The max is fixed at the initial count and progress rises only on a full success.
			// Example: 5 photos with 3 succeeding on the first pass give 3/5*0.8+0.1 = 0.58.
			double progressMax = transferPhotosData.photos.Count;

			int i = 1;
			PhotosData transferPhotosDataAgain;

			while (i <= 3)
			{
				// A new list for each pass collects only the photos whose download or upload
				// failed in that pass.
				transferPhotosDataAgain = new PhotosData();

				foreach (Photo photo in transferPhotosData.photos)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					// The upload runs only after a successful download, and the local copy is
					// deleted only after a successful upload. A failed upload therefore leaves the
					// downloaded file in place for the retry.
					if (m_fromDeviceManager.DownloadPhoto(photo.sourceData, m_dataFilePath) == 1)
					{
						if (m_toDeviceManager.UpLoadPhoto(photo.sourceData, m_dataFilePath) == 1)
						{
							m_toDeviceManager.DeleteLocalPhoto(photo.sourceData, m_dataFilePath);

							progressValue += 1;
							SendProgress(DataType.DT_MEDIADATA_PHOTOS, progressValue / progressMax * 0.8 + 0.1, photo.remotePath);
						}
						else
						{
							transferPhotosDataAgain.Add(photo);
						}
					}
					else
					{
						transferPhotosDataAgain.Add(photo);
					}
				}

				// An empty failure list means every photo in this pass went through, so the
				// transfer ends with 1 at 1.0.
				if (transferPhotosDataAgain.photos.Count == 0)
				{
					SendProgress(DataType.DT_MEDIADATA_PHOTOS, 1.0, "");
					return (ErrorCode)1;
				}

				// The next pass retries only the photos that failed. The device is not diffed
				// again.
				transferPhotosData = transferPhotosDataAgain;

				i++;
			}

			// Reached when photos are still failing after the third pass.
			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Returns the photos missing on the target, or null when there are none. The ref lists are
		/// filled the same way as for the other types.
		/// </summary>
		public PhotosData GetTransferPhotos(ref PhotosData repeatPhotosData, ref PhotosData noRepeatPhotosData)
		{
			PhotosData fromPhotosData = new PhotosData();
			PhotosData toPhotosData = new PhotosData();
			PhotosData transferPhotosData;

			sbyte* fromData = m_fromDeviceManager.GetAllPhotos(false);
			fromPhotosData.Parse((PhotoInfo*)fromData);

			sbyte* toData = m_toDeviceManager.GetAllPhotos(false);
			toPhotosData.Parse((PhotoInfo*)toData);

			transferPhotosData = fromPhotosData.op_Subtraction(toPhotosData);

			noRepeatPhotosData = transferPhotosData;
			repeatPhotosData = fromPhotosData.op_Subtraction(transferPhotosData);

			if (noRepeatPhotosData.photos.Count <= 0)
			{
				return null;
			}
			return noRepeatPhotosData;
		}

		/// <summary>
		/// Parses GetAllMedias from both devices as VideosData and stores the videos missing on the
		/// target. Returns 1 if there are any, otherwise -1.
		/// </summary>
		public ErrorCode PrepareVideosData()
		{
			VideosData fromDeviceVideosData = new VideosData();
			VideosData toDeviceVideosData = new VideosData();
			VideosData transferVideosData;

			sbyte* fromData = m_fromDeviceManager.GetAllMedias();
			fromDeviceVideosData.Parse((int)fromData);

			sbyte* toData = m_toDeviceManager.GetAllMedias();
			toDeviceVideosData.Parse((int)toData);

			transferVideosData = fromDeviceVideosData.op_Subtraction(toDeviceVideosData);
			m_transferVideosData = transferVideosData;

			int errorCode = -1;
			if (transferVideosData.videos.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Makes a single add pass over the missing videos, with up to four upload attempts per
		/// video. It then handles videos already on the target according to the strategy, as the
		/// other types do. The return values match TransferContacts.
		/// </summary>
		public ErrorCode TransferVideos()
		{
			VideosData repeatVideosData = null;
			VideosData noRepeatVideosData = null;
			VideosData repeatVideosDataAgain = null;
			VideosData noRepeatVideosDataAgain = null;

			SendProgress(DataType.DT_MEDIADATA_VIDEOS, 0.0, "get_transfer_videos_doing");
			repeatVideosData = null;
			noRepeatVideosData = null;

			VideosData transferVideosData = GetTransferVideos(ref repeatVideosData, ref noRepeatVideosData);
			SendProgress(DataType.DT_MEDIADATA_VIDEOS, 0.1, "get_transfer_videos_done");

			// Returns early only under TST_SKIP_ALL. Otherwise the shared videos are still
			// processed even when none are missing.
			if (transferVideosData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				//no videos need to be transfer
				SendProgress(DataType.DT_MEDIADATA_VIDEOS, 1.0, "no_transfer_videos");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferVideosData == null)
			{
				progressMax = 0;
			}
			else
			{
				progressMax = transferVideosData.videos.Count;
			}
			double progressRepeat = repeatVideosData.videos.Count;
			double progressNoRepeat = noRepeatVideosData.videos.Count;

			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferVideosData.videos.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			int i = 1;

			// The limit of one means no re-diff pass retries a video. Retries happen only inside
			// the upload loop below.
			while (transferVideosData != null && i <= 1)
			{
				foreach (Video video in transferVideosData.videos)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					// A video whose download fails is skipped, with no upload and no progress.
					if (m_fromDeviceManager.DownloadVideo(video.data, m_dataFilePath) == 1)
					{
						// j counts failed uploads. The loop tries with j at 0, 1, 2 and 3, so four
						// attempts at most. Example: two failures then a success leave j at 2, and
						// the video continues.
						int j = 0;
						do
						{
							if (m_toDeviceManager.UploadVideo(video.data, m_dataFilePath) == 1)
							{
								break;
							}
							j++;
						} while (j <= 3);

						// j reaches 4 only when all four uploads failed. The video is then
						// skipped, its local copy is kept and progress does not move.
						if (j > 3)
						{
							continue;
						}

						// The staged copy is removed through the target manager only after a
						// successful upload.
						m_toDeviceManager.DeleteLocalVideo(video.data, m_dataFilePath);
						if (progressValue < progressNoRepeat)
						{
							progressValue += 1;
						}
						SendProgress(DataType.DT_MEDIADATA_VIDEOS, progressValue / progressMax * 0.8 + 0.1, video.title);
					}
				}

				repeatVideosDataAgain = null;
				noRepeatVideosDataAgain = null;

				// A fresh diff after the single pass. If nothing is left under TST_SKIP_ALL, the
				// method returns 1.
				transferVideosData = GetTransferVideos(ref repeatVideosDataAgain, ref noRepeatVideosDataAgain);

				if (transferVideosData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
				{
					//no need to be transfered
					SendProgress(DataType.DT_MEDIADATA_VIDEOS, 1.0, "");
					return (ErrorCode)1;
				}

				i++;
			}

			// Shared videos are downloaded and uploaded once per decision, with no upload retry.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (Video video in repeatVideosData.videos)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_mediadata_videos";
						askForTransferStrategyArgs.DataName = video.title;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							// A one-off TST_NORMAL transfers this video even though the target has
							// it. TST_CONFLICT_SKIP only counts it after a 100 ms pause.
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_fromDeviceManager.DownloadVideo(video.data, m_dataFilePath) == 1)
								{
									if (m_toDeviceManager.UploadVideo(video.data, m_dataFilePath) == 1)
									{
										m_toDeviceManager.DeleteLocalVideo(video.data, m_dataFilePath);
										progressValue += 1;
										SendProgress(DataType.DT_MEDIADATA_VIDEOS, progressValue / progressMax * 0.8 + 0.1, video.title);
									}
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_MEDIADATA_VIDEOS, progressValue / progressMax * 0.8 + 0.1, video.title);
								break;
							default:
								break;
							}
						}
					}

					// Acts only once the global strategy is fixed, so a video handled by a one-off
					// answer is not transferred a second time here.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_fromDeviceManager.DownloadVideo(video.data, m_dataFilePath) == 1)
						{
							if (m_toDeviceManager.UploadVideo(video.data, m_dataFilePath) == 1)
							{
								m_toDeviceManager.DeleteLocalVideo(video.data, m_dataFilePath);
								progressValue += 1;
								SendProgress(DataType.DT_MEDIADATA_VIDEOS, progressValue / progressMax * 0.8 + 0.1, video.title);
							}
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_MEDIADATA_VIDEOS, progressValue / progressMax * 0.8 + 0.1, video.title);
						break;
					default:
						break;
					}
				}
			}

			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Packs the videos' data values into an unmanaged array and hands it to the target's
		/// UploadMusics with the count and m_dataFilePath. Returns SUCCESS only when that call
		/// returns 1.
		/// </summary>
		public ErrorCode UploadVideos(List<Video> paramVideosToUpLoad)
		{
			tractInfo** trackList;
			uint trackList_length = (uint)paramVideosToUpLoad.Count;
			uint trackList_size;
			// Each slot is 4 bytes. Up to 0x3fffffff items, count*4 fits in a uint, since
			// 0x3fffffff*4 = 0xfffffffc. Above that, the size is set to 0xffffffff instead of
			// overflowing. Example: 3 videos need 12 bytes.
			if (trackList_length <= 0x3fffffff)
			{
				trackList_size = trackList_length * 4;
			}
			else
			{
				trackList_size = 0xffffffff;
			}

			trackList = (tractInfo**)Marshal.AllocHGlobal(new IntPtr(trackList_size)).ToPointer();

			tractInfo** trackList_next = trackList;
			foreach (Video videoToUpLoad in paramVideosToUpLoad)
			{
				// Each entry is written as a 4-byte int holding video.data, and the cursor moves
				// by sizeof(int), matching the 4 bytes per slot allocated above.
				int* a = (int*)(trackList_next);
				*a = (int)videoToUpLoad.data;
				trackList_next = (tractInfo**)((byte*)trackList_next + sizeof(int));
			}

			int uploaded = m_toDeviceManager.UploadMusics(trackList, paramVideosToUpLoad.Count, m_dataFilePath);
			// The array is freed before the result is checked, so it is released whether the
			// upload succeeded or not.
			Marshal.FreeHGlobal(new IntPtr(trackList));
			if (uploaded == 1)
			{
				return ErrorCode.SUCCESS;
			}
			else
			{
				return ErrorCode.FAIL;
			}
		}

		/// <summary>
		/// Deletes each video's staged copy through the source manager. The per-video results are
		/// not checked and the method always returns SUCCESS.
		/// </summary>
		public ErrorCode DeleteLocalVideos(List<Video> paramVideosToUpload)
		{
			foreach (Video video in paramVideosToUpload)
			{
				m_fromDeviceManager.DeleteLocalVideo(video.data, m_dataFilePath);
			}

			return ErrorCode.SUCCESS;
		}

		/// <summary>
		/// Both lists come from GetAllMedias and are parsed as VideosData. noRepeat holds the
		/// source videos absent from the target and repeat holds those present on both.
		/// </summary>
		public VideosData GetTransferVideos(ref VideosData repeatVideosData, ref VideosData noRepeatVideosData)
		{
			VideosData fromVideosData = new VideosData();
			VideosData toVideosData = new VideosData();
			VideosData transferVideosData;

			sbyte* fromData = m_fromDeviceManager.GetAllMedias();
			fromVideosData.Parse((int)fromData);

			sbyte* toData = m_toDeviceManager.GetAllMedias();
			toVideosData.Parse((int)toData);

			transferVideosData = fromVideosData.op_Subtraction(toVideosData);

			noRepeatVideosData = transferVideosData;
			repeatVideosData = fromVideosData.op_Subtraction(transferVideosData);

			// A null return signals that the target already has every video.
			if (noRepeatVideosData.videos.Count <= 0)
			{
				return null;
			}
			return noRepeatVideosData;
		}

		/// <summary>
		/// Uses the same GetAllMedias lists as the video methods but parses them as MusicsData,
		/// storing the tracks missing on the target. Returns 1 or -1.
		/// </summary>
		public ErrorCode PrepareMusicsData()
		{
			MusicsData fromDeviceMusicsData = new MusicsData();
			MusicsData toDeviceMusicsData = new MusicsData();
			MusicsData transferMusicsData;

			sbyte* fromData = m_fromDeviceManager.GetAllMedias();
			fromDeviceMusicsData.Parse((int)fromData);

			sbyte* toData = m_toDeviceManager.GetAllMedias();
			toDeviceMusicsData.Parse((int)toData);

			transferMusicsData = fromDeviceMusicsData.op_Subtraction(toDeviceMusicsData);
			m_transferMusicsData = transferMusicsData;

			int errorCode = -1;
			if (transferMusicsData.musics.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Same flow as TransferVideos for music tracks: one add pass with up to four upload
		/// attempts per track, then strategy handling for tracks already on the target. The return
		/// values are the same.
		/// </summary>
		public ErrorCode TransferMusics()
		{
			MusicsData repeatMusicsData = null;
			MusicsData noRepeatMusicsData = null;
			MusicsData repeatMusicsDataAgain = null;
			MusicsData noRepeatMusicsDataAgain = null;

			SendProgress(DataType.DT_MEDIADATA_MUSICS, 0.0, "get_transfer_musics_doing");
			repeatMusicsData = null;
			noRepeatMusicsData = null;

			MusicsData transferMusicsData = GetTransferMusics(ref repeatMusicsData, ref noRepeatMusicsData);
			SendProgress(DataType.DT_MEDIADATA_MUSICS, 0.1, "get_transfer_musics_done");

			if (transferMusicsData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				//no musics need to be transfer
				SendProgress(DataType.DT_MEDIADATA_MUSICS, 1.0, "no_transfer_musics");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferMusicsData == null)
			{
				progressMax = 0;
			}
			else
			{
				progressMax = transferMusicsData.musics.Count;
			}
			double progressRepeat = repeatMusicsData.musics.Count;
			double progressNoRepeat = noRepeatMusicsData.musics.Count;

			// Example: 10 missing and 2 shared tracks under TST_ASK_EVERYTIME give a max of 12.
			// After the add pass progress is 10/12*0.8+0.1, about 0.77.
			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferMusicsData.musics.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			int i = 1;

			// The limit of one gives a single pass. Only the inner upload loop retries.
			while (transferMusicsData != null && i <= 1)
			{
				foreach (Music music in transferMusicsData.musics)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_fromDeviceManager.DownloadMusic(music.data, m_dataFilePath) == 1)
					{
						// j counts failed uploads. Four attempts are made at most, and j becomes 4
						// only when every one of them failed.
						int j = 0;
						do
						{
							if (m_toDeviceManager.UploadMusic(music.data, m_dataFilePath) == 1)
							{
								break;
							}
							j++;
						} while (j <= 3);

						// A track that never uploads keeps its staged file and does not advance
						// progress.
						if (j > 3)
						{
							continue;
						}

						// Deleted through the target manager only after an upload has succeeded.
						m_toDeviceManager.DeleteLocalMusic(music.data, m_dataFilePath);
						if (progressValue < progressNoRepeat)
						{
							progressValue += 1;
						}
						SendProgress(DataType.DT_MEDIADATA_MUSICS, progressValue / progressMax * 0.8 + 0.1, music.title);
					}
				}

				repeatMusicsDataAgain = null;
				noRepeatMusicsDataAgain = null;

				transferMusicsData = GetTransferMusics(ref repeatMusicsDataAgain, ref noRepeatMusicsDataAgain);

				if (transferMusicsData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
				{
					//no need to be transfered
					SendProgress(DataType.DT_MEDIADATA_MUSICS, 1.0, "");
					return (ErrorCode)1;
				}
				i++;
			}

			// Applies the strategy to tracks that were on both devices at the first diff. The
			// first diff's list is used because the re-diff wrote to separate locals.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (Music music in repeatMusicsData.musics)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_mediadata_musics";
						askForTransferStrategyArgs.DataName = music.title;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							// A one-off answer affects only this track. Answers other than the two
							// handled values leave it untouched.
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_fromDeviceManager.DownloadMusic(music.data, m_dataFilePath) == 1)
								{
									if (m_toDeviceManager.UploadMusic(music.data, m_dataFilePath) == 1)
									{
										m_toDeviceManager.DeleteLocalMusic(music.data, m_dataFilePath);
										progressValue += 1;
										SendProgress(DataType.DT_MEDIADATA_MUSICS, progressValue / progressMax * 0.8 + 0.1, music.title);
									}
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_MEDIADATA_MUSICS, progressValue / progressMax * 0.8 + 0.1, music.title);
								break;
							default:
								break;
							}
						}
					}

					// A for-all answer given just above is applied to this same track here. After
					// a one-off answer this switch does nothing.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_fromDeviceManager.DownloadMusic(music.data, m_dataFilePath) == 1)
						{
							if (m_toDeviceManager.UploadMusic(music.data, m_dataFilePath) == 1)
							{
								m_toDeviceManager.DeleteLocalMusic(music.data, m_dataFilePath);
								progressValue += 1;
								SendProgress(DataType.DT_MEDIADATA_MUSICS, progressValue / progressMax * 0.8 + 0.1, music.title);
							}
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_MEDIADATA_MUSICS, progressValue / progressMax * 0.8 + 0.1, music.title);
						break;
					default:
						break;
					}
				}
			}

			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Builds the same 4-byte-per-slot unmanaged array as UploadVideos, from each track's data,
		/// and passes it to the target's UploadMusics. Returns SUCCESS only when that call returns
		/// 1.
		/// </summary>
		public ErrorCode UpLoadMusics(List<Music> paramMusicsToUpload)
		{
			tractInfo** trackList;

			uint trackList_length = (uint)paramMusicsToUpload.Count;
			uint trackList_size;
			// The clamp keeps count*4 from wrapping. Example: 0x40000000 tracks would multiply to
			// 0 in a uint, so 0xffffffff is used instead.
			if (trackList_length <= 0x3fffffff)
			{
				trackList_size = trackList_length * 4;
			}
			else
			{
				trackList_size = 0xffffffff;
			}
			trackList = (tractInfo**)Marshal.AllocHGlobal(new IntPtr(trackList_size)).ToPointer();

			tractInfo** trackList_next = trackList;
			foreach (Music musicToUpload in paramMusicsToUpload)
			{
				int* a = (int*)(trackList_next);
				*a = (int)musicToUpload.data;
				trackList_next = (tractInfo**)((byte*)trackList_next + sizeof(int));
			}

			int uploaded = m_toDeviceManager.UploadMusics(trackList, paramMusicsToUpload.Count, m_dataFilePath);
			// Freed right after the call, on both the success and the failure path.
			Marshal.FreeHGlobal(new IntPtr(trackList));
			if (uploaded == 1)
			{
				return ErrorCode.SUCCESS;
			}
			else
			{
				return ErrorCode.FAIL;
			}
		}

		/// <summary>
		/// Removes the staged copy of each track through the source manager. Always returns
		/// SUCCESS, whatever the deletes report.
		/// </summary>
		public ErrorCode DeleteLocalMusics(List<Music> paramMusicsToUpload)
		{
			foreach (Music music in paramMusicsToUpload)
			{
				m_fromDeviceManager.DeleteLocalMusic(music.data, m_dataFilePath);
			}

			return ErrorCode.SUCCESS;
		}

		/// <summary>
		/// Re-reads both media lists on each call. Both ref lists are assigned before the null
		/// check, so callers can read their counts even when the method returns null.
		/// </summary>
		public MusicsData GetTransferMusics(ref MusicsData repeatMusicsData, ref MusicsData noRepeatMusicsData)
		{
			MusicsData fromMusicsData = new MusicsData();
			MusicsData toMusicsData = new MusicsData();
			MusicsData transferMusicsData;

			sbyte* fromData = m_fromDeviceManager.GetAllMedias();
			fromMusicsData.Parse((int)fromData);

			sbyte* toData = m_toDeviceManager.GetAllMedias();
			toMusicsData.Parse((int)toData);

			transferMusicsData = fromMusicsData.op_Subtraction(toMusicsData);

			noRepeatMusicsData = transferMusicsData;
			repeatMusicsData = fromMusicsData.op_Subtraction(transferMusicsData);

			if (noRepeatMusicsData.musics.Count <= 0)
			{
				return null;
			}
			return noRepeatMusicsData;
		}

		/// <summary>
		/// Stores the books the source has and the target lacks, and returns 1 if there are any,
		/// otherwise -1.
		/// </summary>
		public ErrorCode PrepareiBooksData()
		{
			BooksData fromDeviceiBooksData = new BooksData();
			BooksData toDeviceiBooksData = new BooksData();
			BooksData transferiBooksData;

			IBookInfo* fromData = m_fromDeviceManager.GetAllIBooks();
			// The list and count come from the IBookInfo, as in GetTransferBooks.
			fromDeviceiBooksData.Parse(fromData->list, fromData->count);

			IBookInfo* toData = m_toDeviceManager.GetAllIBooks();
			toDeviceiBooksData.Parse(toData->list, toData->count);

			transferiBooksData = fromDeviceiBooksData.op_Subtraction(toDeviceiBooksData);
			m_transferBooksData = transferiBooksData;

			int errorCode = -1;
			if (transferiBooksData.books.Count > 0)
			{
				errorCode = -errorCode;
			}

			return (ErrorCode)errorCode;
		}

		/// <summary>
		/// Follows the three-pass flow of TransferContacts, but moves each book through
		/// m_dataFilePath with download, upload, then local delete. Books already on the target are
		/// handled according to the strategy, and the return values are the same.
		/// </summary>
		public ErrorCode TransferiBooks()
		{
			BooksData repeatBooksData = null;
			BooksData noRepeatBooksData = null;
			BooksData repeatBooksDataAgain = null;
			BooksData noRepeatBooksDataAgain = null;

			SendProgress(DataType.DT_MEDIADATA_IBOOKS, 0.0, "get_transfer_books_doing");
			repeatBooksData = null;
			noRepeatBooksData = null;

			BooksData transferBooksData = GetTransferBooks(ref repeatBooksData, ref noRepeatBooksData);
			SendProgress(DataType.DT_MEDIADATA_IBOOKS, 0.1, "get_transfer_books_done");

			// Returns early only under TST_SKIP_ALL. Otherwise books already on the target may
			// still be transferred or counted.
			if (transferBooksData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				//no books need to be transfer
				SendProgress(DataType.DT_MEDIADATA_IBOOKS, 1.0, "no_transfer_books");
				return (ErrorCode)(-1);
			}

			double progressValue = 0;
			double progressMax;
			if (transferBooksData == null)
			{
				progressMax = 0;
			}
			else
			{
				progressMax = transferBooksData.books.Count;
			}
			double progressRepeat = repeatBooksData.books.Count;
			double progressNoRepeat = noRepeatBooksData.books.Count;

			if (m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
			{
				progressMax = transferBooksData.books.Count;
			}
			else
			{
				progressMax = progressNoRepeat + progressRepeat;
			}

			int i = 1;

			// Up to three passes. A book whose download or upload failed stays in the next diff
			// and is tried again, with no inner upload retry.
			while (transferBooksData != null && i <= 3)
			{
				foreach (Book book in transferBooksData.books)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_fromDeviceManager.DownloadiBook(book.data, m_dataFilePath) == 1)
					{
						if (m_toDeviceManager.UploadiBook(book.data, m_dataFilePath) == 1)
						{
							// The staged file is removed only after a successful upload. After a
							// failed upload it stays in place for the next pass.
							m_toDeviceManager.DeleteLocaliBook(book.data, m_dataFilePath);
							if (progressValue < progressNoRepeat)
							{
								progressValue += 1;
							}
							SendProgress(DataType.DT_MEDIADATA_IBOOKS, progressValue / progressMax * 0.8 + 0.1, book.bookName);
						}
					}
				}

				repeatBooksDataAgain = null;
				noRepeatBooksDataAgain = null;

				// The re-diff writes to separate locals, so repeatBooksData still holds the books
				// found on both devices at the start.
				transferBooksData = GetTransferBooks(ref repeatBooksDataAgain, ref noRepeatBooksDataAgain);

				if (transferBooksData == null && m_globalTransferStrategy == TransferStrategy.TST_SKIP_ALL)
				{
					//no need to be transfered
					SendProgress(DataType.DT_MEDIADATA_IBOOKS, 1.0, "");
					return (ErrorCode)1;
				}
				i++;
			}

			// Runs for every strategy except TST_SKIP_ALL, once per book that was already on the
			// target.
			if (m_globalTransferStrategy != TransferStrategy.TST_SKIP_ALL)
			{
				foreach (Book book in repeatBooksData.books)
				{
					if (m_transferStatus == TransferStatus.TS_STOP)
					{
						return (ErrorCode)(-3);
					}

					if (m_globalTransferStrategy == TransferStrategy.TST_ASK_EVERYTIME)
					{//ask the user what will do next
						AskForTransferStrategyArgs askForTransferStrategyArgs = new AskForTransferStrategyArgs();
						askForTransferStrategyArgs.Datatype = "datatree_mediadata_ibooks";
						askForTransferStrategyArgs.DataName = book.bookName;
						if (AskForTransferStrategyEvent != null)
						{
							AskForTransferStrategyEvent(this, askForTransferStrategyArgs);
						}

						if (askForTransferStrategyArgs.StrategyIsForAll)
						{
							m_globalTransferStrategy = (TransferStrategy)askForTransferStrategyArgs.Strategy;
						}
						else
						{
							// A one-off TST_NORMAL transfers the book again. TST_CONFLICT_SKIP
							// only counts it. Other answers leave it alone.
							switch ((TransferStrategy)askForTransferStrategyArgs.Strategy)
							{
							case TransferStrategy.TST_NORMAL:
								if (m_fromDeviceManager.DownloadiBook(book.data, m_dataFilePath) == 1)
								{
									if (m_toDeviceManager.UploadiBook(book.data, m_dataFilePath) == 1)
									{
										m_toDeviceManager.DeleteLocaliBook(book.data, m_dataFilePath);
										progressValue += 1;
										SendProgress(DataType.DT_MEDIADATA_IBOOKS, progressValue / progressMax * 0.8 + 0.1, book.bookName);
									}
								}
								break;
							case TransferStrategy.TST_CONFLICT_SKIP:
								Thread.Sleep(100);
								progressValue += 1;
								SendProgress(DataType.DT_MEDIADATA_IBOOKS, progressValue / progressMax * 0.8 + 0.1, book.bookName);
								break;
							default:
								break;
							}
						}
					}

					// Because a one-off answer leaves the global strategy at TST_ASK_EVERYTIME,
					// this switch acts only after a for-all answer, so each book is handled once.
					switch (m_globalTransferStrategy)
					{
					case TransferStrategy.TST_NORMAL:
						if (m_fromDeviceManager.DownloadiBook(book.data, m_dataFilePath) == 1)
						{
							if (m_toDeviceManager.UploadiBook(book.data, m_dataFilePath) == 1)
							{
								m_toDeviceManager.DeleteLocaliBook(book.data, m_dataFilePath);
								progressValue += 1;
								SendProgress(DataType.DT_MEDIADATA_IBOOKS, progressValue / progressMax * 0.8 + 0.1, book.bookName);
							}
						}
						break;
					case TransferStrategy.TST_CONFLICT_SKIP:
						Thread.Sleep(100);
						progressValue += 1;
						SendProgress(DataType.DT_MEDIADATA_IBOOKS, progressValue / progressMax * 0.8 + 0.1, book.bookName);
						break;
					default:
						break;
					}
				}
			}

			return (ErrorCode)(-2);
		}

		/// <summary>
		/// Dereferences the IBookInfo returned by each device for its list pointer and its count.
		/// noRepeat holds the books the target lacks and repeat holds those it has.
		/// </summary>
		public BooksData GetTransferBooks(ref BooksData repeatBooksData, ref BooksData noRepeatBooksData)
		{
			BooksData fromBooksData = new BooksData();
			BooksData toBooksData = new BooksData();
			BooksData transferBooksData;

			IBookInfo* fromiBookInfo = m_fromDeviceManager.GetAllIBooks();
			fromBooksData.Parse(fromiBookInfo->list, fromiBookInfo->count);

			IBookInfo* toiBookInfo = m_toDeviceManager.GetAllIBooks();
			toBooksData.Parse(toiBookInfo->list, toiBookInfo->count);

			transferBooksData = fromBooksData.op_Subtraction(toBooksData);

			noRepeatBooksData = transferBooksData;
			repeatBooksData = fromBooksData.op_Subtraction(transferBooksData);

			// An empty diff comes back as null, which the retry loop and the early exit test for.
			if (noRepeatBooksData.books.Count <= 0)
			{
				return null;
			}
			return noRepeatBooksData;
		}

		/// <summary>
		/// Returns FAIL without reading either device.
		/// </summary>
		public ErrorCode PrepareRingtonesData()
		{
			return ErrorCode.FAIL;
		}

		/// <summary>
		/// Returns FAIL without writing to the target.
		/// </summary>
		public ErrorCode TransferRingtones()
		{
			return ErrorCode.FAIL;
		}

		/// <summary>
		/// Builds one args object and raises only the event for the given DataType.
		/// DT_PERSONALDATA_VOICEMEMOS, and any type without a case, raise nothing. The return value
		/// is always SUCCESS as an int.
		/// </summary>
		private int SendProgress(DataType datatype, double progress, string message)
		{
			TransferProgressChangedArgs transferProgressChangedArgs = new TransferProgressChangedArgs();

			transferProgressChangedArgs.Progress = progress;
			transferProgressChangedArgs.Message = message;

			switch (datatype)
			{
			case DataType.DT_CONTACTS:
				if (TransferContactsChangedEvent != null)
				{
					TransferContactsChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_COMMUNICATION_NOTES:
				if (TransferNotesChangedEvent != null)
				{
					TransferNotesChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_PERSONALDATA_VOICEMEMOS:
				break;
			case DataType.DT_PERSONALDATA_SCHEDULE:
				if (TransferScheduleChangedEvent != null)
				{
					TransferScheduleChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_PERSONALDATA_SAFARI_BOOKMARKS:
				if (TransferSafariBookMarkChangedEvent != null)
				{
					TransferSafariBookMarkChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_MEDIADATA_PHOTOS:
				if (TransferPhotoChangedEvent != null)
				{
					TransferPhotoChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_MEDIADATA_VIDEOS:
				if (TransferVideoChangedEvent != null)
				{
					TransferVideoChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_MEDIADATA_MUSICS:
				if (TransferMusicChangedEvent != null)
				{
					TransferMusicChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			case DataType.DT_MEDIADATA_IBOOKS:
				if (TransferiBookChangedEvent != null)
				{
					TransferiBookChangedEvent(this, transferProgressChangedArgs);
				}
				break;
			}

			return (int)ErrorCode.SUCCESS;
		}
	}
}
