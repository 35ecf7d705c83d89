// Stand-in for the Exchange server that Exchange Web Services talks to, which cannot be had here: one
// in-memory mailbox per service Url and mailbox name, shared by every ExchangeServiceBinding that names
// them. It keeps the well-known folders and the folders created under them, items of every type with
// ids and change keys, soft deletes, extended fields and file attachments, delivers sent messages and the
// meeting requests and cancellations of appointments to the attendees, and answers the operations
// the project's code calls with the response messages its code evaluates. Fields are reached by their
// paths: an unindexed path names the member after its lower-case prefix (itemSubject -> Subject), an
// indexed path an entry of a contact's dictionary, an extended path an ExtendedProperty entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

namespace Microsoft.Exchange.WebServices
{
    /// <summary>An error the server answers in a response message, or as a SOAP fault when the request itself is unusable.</summary>
    internal sealed class StoreException : Exception
    {
        public StoreException(ResponseCodeType code, string message)
            : base(message)
        {
            Code = code;
        }

        public ResponseCodeType Code { get; }
    }

    internal sealed class StoreFolder
    {
        public BaseFolderType Data;
        public string ParentId;
        public bool Deleted;
        public bool Distinguished;

        public string Id => Data.FolderId.Id;
    }

    internal sealed class StoreItem
    {
        public ItemType Data;
        public bool Deleted;
    }

    /// <summary>One mailbox of the in-memory server.</summary>
    internal sealed class ExchangeStore
    {
        private const string ErrorNamespace = "http://schemas.microsoft.com/exchange/services/2006/errors";
        private static readonly object Gate = new object();
        private static readonly Dictionary<string, ExchangeStore> Mailboxes = new Dictionary<string, ExchangeStore>();
        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static long _LastChange;

        private readonly string _Url;
        private readonly string _Name;
        private readonly Dictionary<string, StoreFolder> _Folders = new Dictionary<string, StoreFolder>();
        private readonly Dictionary<DistinguishedFolderIdNameType, string> _WellKnown = new Dictionary<DistinguishedFolderIdNameType, string>();
        private readonly Dictionary<string, StoreItem> _Items = new Dictionary<string, StoreItem>();

        private ExchangeStore(string url, string name)
        {
            _Url = url;
            _Name = name;
            string root = WellKnown(DistinguishedFolderIdNameType.msgfolderroot, new FolderType { DisplayName = "Top of Information Store" }, null);
            WellKnown(DistinguishedFolderIdNameType.inbox, new FolderType { DisplayName = "Inbox" }, root);
            WellKnown(DistinguishedFolderIdNameType.calendar, new CalendarFolderType { DisplayName = "Calendar" }, root);
            WellKnown(DistinguishedFolderIdNameType.contacts, new ContactsFolderType { DisplayName = "Contacts" }, root);
            WellKnown(DistinguishedFolderIdNameType.deleteditems, new FolderType { DisplayName = "Deleted Items" }, root);
            WellKnown(DistinguishedFolderIdNameType.drafts, new FolderType { DisplayName = "Drafts" }, root);
            WellKnown(DistinguishedFolderIdNameType.journal, new FolderType { DisplayName = "Journal", FolderClass = "IPF.Journal" }, root);
            WellKnown(DistinguishedFolderIdNameType.junkemail, new FolderType { DisplayName = "Junk E-mail" }, root);
            WellKnown(DistinguishedFolderIdNameType.notes, new FolderType { DisplayName = "Notes", FolderClass = "IPF.StickyNote" }, root);
            WellKnown(DistinguishedFolderIdNameType.outbox, new FolderType { DisplayName = "Outbox" }, root);
            WellKnown(DistinguishedFolderIdNameType.sentitems, new FolderType { DisplayName = "Sent Items" }, root);
            WellKnown(DistinguishedFolderIdNameType.tasks, new TasksFolderType { DisplayName = "Tasks" }, root);
        }

        /// <summary>The mailbox of that Url and name (case-insensitive), created with its well-known folders on first use.</summary>
        public static ExchangeStore Open(string url, string name)
        {
            lock (Gate)
            {
                string key = (url + "\n" + name).ToLowerInvariant();
                if (!Mailboxes.TryGetValue(key, out ExchangeStore store))
                {
                    Mailboxes[key] = store = new ExchangeStore(url, name);
                }
                return store;
            }
        }

        /// <summary>Runs an operation under the server lock and hands back a copy of its response; an unusable request or a failure becomes a SOAP fault.</summary>
        public TResponse Run<TRequest, TResponse>(TRequest request, Func<ExchangeStore, TRequest, TResponse> operation)
        {
            try
            {
                if (request == null)
                {
                    throw new StoreException(ResponseCodeType.ErrorSchemaValidation, "The request is empty.");
                }
                lock (Gate)
                {
                    return Copy(operation(this, request));
                }
            }
            catch (StoreException e)
            {
                throw Fault(e.Code, e.Message);
            }
            catch (Exception e) when (!(e is SoapException))
            {
                throw Fault(ResponseCodeType.ErrorInternalServerError, e.Message);
            }
        }

        #region Item operations

        public FindItemResponseType FindItem(FindItemType request) =>
            Respond<FindItemResponseType, BaseFolderIdType, FindItemResponseMessageType>(request.ParentFolderIds, (id, message) =>
            {
                StoreFolder folder = Folder(id);
                // Only the SoftDeleted traversal is told apart here, so an Associated traversal
                // lists the folder's normal items; Exchange then returns only the folder's
                // associated items.
                bool softDeleted = request.Traversal == ItemQueryTraversalType.SoftDeleted;
                var found = new List<ItemType>();
                // No SortOrder is applied, so matches come in no defined order; Exchange sorts
                // them as the request's SortOrder asks.
                foreach (StoreItem item in _Items.Values)
                {
                    // A calendar view here keeps a recurring master only when its own Start and
                    // End overlap the window, and no occurrences are expanded; Exchange returns
                    // each occurrence and exception that falls in the range.
                    if (item.Data.ParentFolderId.Id == folder.Id && item.Deleted == softDeleted
                        && (!(request.Item is CalendarViewType view) || InView(item.Data, view))
                        && (request.Restriction == null || Matches(item.Data, request.Restriction.Item)))
                    {
                        found.Add(ShapeItem(item.Data, request.ItemShape, false));
                    }
                }
                int first = 0, count = found.Count;
                if (request.Item is IndexedPageViewType page)
                {
                    // Pages counted from the end give ErrorInvalidRequest in this stub, while
                    // Exchange accepts a BasePoint of End.
                    if (page.BasePoint != IndexBasePointType.Beginning)
                    {
                        throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "Only pages counted from the beginning are supported.");
                    }
                    first = Math.Min(page.Offset, found.Count);
                    count = Math.Min(page.MaxEntriesReturnedSpecified ? page.MaxEntriesReturned : found.Count, found.Count - first);
                }
                message.RootFolder = new FindItemParentType
                {
                    Item = new ArrayOfRealItemsType { Items = found.GetRange(first, count).ToArray() },
                    IncludesLastItemInRange = first + count == found.Count, IncludesLastItemInRangeSpecified = true,
                };
            });

        public GetItemResponseType GetItem(GetItemType request) =>
            Respond<GetItemResponseType, BaseItemIdType, ItemInfoResponseMessageType>(request.ItemIds, (id, message) =>
                message.Items = Items(ShapeItem(Item(id).Data, request.ItemShape, true)));

        /// <summary>Saves each item (SaveOnly, the default, into SavedItemFolderId or Drafts), or sends it and, for SendAndSaveCopy, keeps it in SavedItemFolderId or Sent Items.</summary>
        public CreateItemResponseType CreateItem(CreateItemType request)
        {
            MessageDispositionType disposition = request.MessageDispositionSpecified ? request.MessageDisposition : MessageDispositionType.SaveOnly;
            return Respond<CreateItemResponseType, ItemType, ItemInfoResponseMessageType>(request.Items?.Items, (data, message) =>
            {
                data.ExtendedProperty = Checked(data.ExtendedProperty);
                if (disposition == MessageDispositionType.SaveOnly)
                {
                    message.Items = Items(IdOnly(Add(data, Target(request.SavedItemFolderId, DistinguishedFolderIdNameType.drafts))));
                    if (data is CalendarItemType appointment && request.SendMeetingInvitationsSpecified && request.SendMeetingInvitations != CalendarItemCreateOrDeleteOperationType.SendToNone)
                    {
                        SendMeetingMessage(appointment, "IPM.Schedule.Meeting.Request", null, Attendees(appointment), request.SendMeetingInvitations == CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy);
                    }
                    return;
                }
                StoreFolder saveTo = disposition == MessageDispositionType.SendAndSaveCopy ? Target(request.SavedItemFolderId, DistinguishedFolderIdNameType.sentitems) : null;
                Send(data);
                if (saveTo != null)
                {
                    Add(data, saveTo);
                }
                message.Items = Items();
            });
        }

        public UpdateItemResponseType UpdateItem(UpdateItemType request) =>
            Respond<UpdateItemResponseType, ItemChangeType, ItemInfoResponseMessageType>(request.ItemChanges, (change, message) =>
            {
                // The change key the request carries is not compared with the stored one, so a
                // stale key never fails here; Exchange reports a conflict for a stale key when
                // ConflictResolution is NeverOverwrite.
                StoreItem item = Item(change.Item);
                ItemType old = item.Data, data = Copy(old);
                // The request's MessageDisposition is not read, so an updated message is never
                // sent here; Exchange sends it for SendOnly or SendAndSaveCopy.
                foreach (ItemChangeDescriptionType update in change.Updates ?? new ItemChangeDescriptionType[0])
                {
                    Apply(data, update, (update as SetItemFieldType)?.Item1);
                }
                Changed(data);
                item.Data = data;
                if (data is CalendarItemType appointment && request.SendMeetingInvitationsOrCancellationsSpecified
                    && request.SendMeetingInvitationsOrCancellations != CalendarItemUpdateOperationType.SendToNone)
                {
                    CalendarItemUpdateOperationType send = request.SendMeetingInvitationsOrCancellations;
                    bool changedOnly = send == CalendarItemUpdateOperationType.SendOnlyToChanged || send == CalendarItemUpdateOperationType.SendToChangedAndSaveCopy;
                    List<string> before = Attendees((CalendarItemType)old).Select(a => a.Mailbox?.EmailAddress).ToList();
                    appointment.AppointmentSequenceNumber++;
                    SendMeetingMessage(appointment, "IPM.Schedule.Meeting.Request", null,
                        Attendees(appointment).Where(a => !changedOnly || !before.Contains(a.Mailbox?.EmailAddress, StringComparer.OrdinalIgnoreCase)),
                        send == CalendarItemUpdateOperationType.SendToAllAndSaveCopy || send == CalendarItemUpdateOperationType.SendToChangedAndSaveCopy);
                }
                message.Items = Items(IdOnly(data));
            });

        /// <summary>Soft-deletes: the item leaves its folder's normal view and is found only by a SoftDeleted traversal.</summary>
        public DeleteItemResponseType DeleteItem(DeleteItemType request) =>
            Respond<DeleteItemResponseType, BaseItemIdType, ResponseMessageType>(request.ItemIds, (id, message) =>
            {
                StoreItem item = Item(id);
                // DeleteType is ignored, so every delete here is a soft delete; in Exchange,
                // MoveToDeletedItems moves the item to Deleted Items and HardDelete removes it.
                item.Deleted = true;
                if (item.Data is CalendarItemType appointment && request.SendMeetingCancellationsSpecified && request.SendMeetingCancellations != CalendarItemCreateOrDeleteOperationType.SendToNone)
                {
                    appointment.IsCancelled = true;
                    SendMeetingMessage(appointment, "IPM.Schedule.Meeting.Canceled", "Canceled: ", Attendees(appointment), request.SendMeetingCancellations == CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy);
                }
            });

        public CopyItemResponseType CopyItem(CopyItemType request) =>
            Respond<CopyItemResponseType, BaseItemIdType, ItemInfoResponseMessageType>(request.ItemIds, (id, message) =>
            {
                ItemType data = Item(id).Data;
                message.Items = Items(IdOnly(Add(Copy(data), Target(request.ToFolderId, null))));
            });

        /// <summary>Moves the item; it keeps its id and gets a new change key.</summary>
        public MoveItemResponseType MoveItem(MoveItemType request) =>
            Respond<MoveItemResponseType, BaseItemIdType, ItemInfoResponseMessageType>(request.ItemIds, (id, message) =>
            {
                StoreItem item = Item(id);
                // The item keeps its ItemId when moved in this stub; Exchange answers a move with
                // a new id for the item.
                item.Data.ParentFolderId = FolderId(Target(request.ToFolderId, null));
                Changed(item.Data);
                message.Items = Items(IdOnly(item.Data));
            });

        /// <summary>Sends saved messages; each then moves to SavedItemFolderId (Sent Items by default) or, unless SaveItemToFolder, is removed.</summary>
        public SendItemResponseType SendItem(SendItemType request) =>
            Respond<SendItemResponseType, BaseItemIdType, ResponseMessageType>(request.ItemIds, (id, message) =>
            {
                StoreItem item = Item(id);
                StoreFolder saveTo = request.SaveItemToFolder ? Target(request.SavedItemFolderId, DistinguishedFolderIdNameType.sentitems) : null;
                Send(item.Data);
                if (saveTo == null)
                {
                    _Items.Remove(item.Data.ItemId.Id);
                    return;
                }
                item.Data.ParentFolderId = FolderId(saveTo);
                Changed(item.Data);
            });

        #endregion

        #region Folder operations

        public FindFolderResponseType FindFolder(FindFolderType request) =>
            Respond<FindFolderResponseType, BaseFolderIdType, FindFolderResponseMessageType>(request.ParentFolderIds, (id, message) =>
            {
                // Only direct children are listed and Traversal is ignored; in Exchange a Deep
                // traversal returns every folder below the parent.
                string parentId = Folder(id).Id;
                message.RootFolder = new FindFolderParentType
                {
                    Folders = _Folders.Values.Where(f => !f.Deleted && f.ParentId == parentId).Select(f => ShapeFolder(f, request.FolderShape)).ToArray(),
                };
            });

        public GetFolderResponseType GetFolder(GetFolderType request) =>
            Respond<GetFolderResponseType, BaseFolderIdType, FolderInfoResponseMessageType>(request.FolderIds, (id, message) =>
                message.Folders = new[] { ShapeFolder(Folder(id), request.FolderShape) });

        public CreateFolderResponseType CreateFolder(CreateFolderType request) =>
            Respond<CreateFolderResponseType, BaseFolderType, FolderInfoResponseMessageType>(request.Folders, (data, message) =>
            {
                StoreFolder parent = Target(request.ParentFolderId, null);
                data.ExtendedProperty = Checked(data.ExtendedProperty);
                message.Folders = new[] { IdOnly(AddFolder(data, parent.Id).Data) };
            });

        public UpdateFolderResponseType UpdateFolder(UpdateFolderType request) =>
            Respond<UpdateFolderResponseType, FolderChangeType, FolderInfoResponseMessageType>(request.FolderChanges, (change, message) =>
            {
                StoreFolder folder = Folder(change.Item);
                BaseFolderType data = Copy(folder.Data);
                foreach (FolderChangeDescriptionType update in change.Updates ?? new FolderChangeDescriptionType[0])
                {
                    Apply(data, update, (update as SetFolderFieldType)?.Item1);
                }
                CheckName(folder.ParentId, data.DisplayName, folder);
                data.FolderId.ChangeKey = NewChangeKey();
                folder.Data = data;
                message.Folders = new[] { IdOnly(data) };
            });

        /// <summary>Soft-deletes the folder, and with it everything below it; well-known folders cannot be deleted.</summary>
        public DeleteFolderResponseType DeleteFolder(DeleteFolderType request) =>
            Respond<DeleteFolderResponseType, BaseFolderIdType, ResponseMessageType>(request.FolderIds, (id, message) =>
            {
                StoreFolder folder = Folder(id);
                if (folder.Distinguished)
                {
                    throw new StoreException(ResponseCodeType.ErrorDeleteDistinguishedFolder, "A well-known folder cannot be deleted.");
                }
                // DeleteType is ignored here as well: the folder is only marked deleted, so it and
                // everything under it drop out of lookups but stay in memory; Exchange moves it to
                // Deleted Items or removes it as the DeleteType says.
                folder.Deleted = true;
            });

        /// <summary>Copies the folder with its items and subfolders under the target folder.</summary>
        public CopyFolderResponseType CopyFolder(CopyFolderType request) =>
            Respond<CopyFolderResponseType, BaseFolderIdType, FolderInfoResponseMessageType>(request.FolderIds, (id, message) =>
            {
                StoreFolder folder = Folder(id);
                StoreFolder target = CheckedTarget(folder, request.ToFolderId);
                message.Folders = new[] { IdOnly(CopyTree(folder, target.Id).Data) };
            });

        public MoveFolderResponseType MoveFolder(MoveFolderType request) =>
            Respond<MoveFolderResponseType, BaseFolderIdType, FolderInfoResponseMessageType>(request.FolderIds, (id, message) =>
            {
                StoreFolder folder = Folder(id);
                StoreFolder target = CheckedTarget(folder, request.ToFolderId);
                if (folder.Distinguished)
                {
                    // A well-known folder gives ErrorMoveCopyFailed here; Exchange reports
                    // ErrorMoveDistinguishedFolder in this case.
                    throw new StoreException(ResponseCodeType.ErrorMoveCopyFailed, "A well-known folder cannot be moved.");
                }
                CheckName(target.Id, folder.Data.DisplayName, folder);
                folder.ParentId = target.Id;
                folder.Data.FolderId.ChangeKey = NewChangeKey();
                message.Folders = new[] { IdOnly(folder.Data) };
            });

        #endregion

        #region Attachment operations

        public GetAttachmentResponseType GetAttachment(GetAttachmentType request) =>
            Respond<GetAttachmentResponseType, RequestAttachmentIdType, AttachmentInfoResponseMessageType>(request.AttachmentIds, (id, message) =>
                message.Attachments = new[] { Copy(Attachment(id, out _)) });

        public CreateAttachmentResponseType CreateAttachment(CreateAttachmentType request) =>
            Respond<CreateAttachmentResponseType, AttachmentType, AttachmentInfoResponseMessageType>(request.Attachments, (attachment, message) =>
            {
                ItemType data = Item(request.ParentItemId).Data;
                attachment.AttachmentId = new AttachmentIdType { Id = NewId() };
                data.Attachments = (data.Attachments ?? new AttachmentType[0]).Append(attachment).ToArray();
                Changed(data);
                // The answer carries only the new attachment id, without the RootItemId and
                // RootItemChangeKey that Exchange fills in to tell the caller the parent item's
                // new change key.
                AttachmentType answer = (AttachmentType)Activator.CreateInstance(attachment.GetType());
                answer.AttachmentId = Copy(attachment.AttachmentId);
                message.Attachments = new[] { answer };
            });

        public DeleteAttachmentResponseType DeleteAttachment(DeleteAttachmentType request) =>
            Respond<DeleteAttachmentResponseType, RequestAttachmentIdType, ResponseMessageType>(request.AttachmentIds, (id, message) =>
            {
                AttachmentType attachment = Attachment(id, out ItemType data);
                data.Attachments = data.Attachments.Where(a => a != attachment).ToArray();
                Changed(data);
            });

        #endregion

        #region Lookups

        private StoreFolder Folder(BaseFolderIdType id)
        {
            string key = id is DistinguishedFolderIdType distinguished ? _WellKnown[distinguished.Id] : (id as FolderIdType)?.Id;
            if (key != null && _Folders.TryGetValue(key, out StoreFolder folder) && Live(folder))
            {
                return folder;
            }
            throw new StoreException(ResponseCodeType.ErrorFolderNotFound, $"The folder '{id}' was not found.");
        }

        /// <summary>The folder a TargetFolderIdType names, or the well-known folder given when it names none.</summary>
        private StoreFolder Target(TargetFolderIdType target, DistinguishedFolderIdNameType? otherwise)
        {
            BaseFolderIdType id = target?.Item ?? (otherwise.HasValue ? new DistinguishedFolderIdType { Id = otherwise.Value } : null);
            return Folder(id);
        }

        /// <summary>The target of a folder copy or move, which must not lie within the folder.</summary>
        private StoreFolder CheckedTarget(StoreFolder folder, TargetFolderIdType targetId)
        {
            StoreFolder target = Target(targetId, null);
            for (StoreFolder f = target; f != null; f = f.ParentId == null ? null : _Folders[f.ParentId])
            {
                if (f == folder)
                {
                    throw new StoreException(ResponseCodeType.ErrorMoveCopyFailed, "A folder cannot be copied or moved into itself.");
                }
            }
            return target;
        }

        private bool Live(StoreFolder folder)
        {
            for (; folder != null; folder = folder.ParentId == null ? null : _Folders[folder.ParentId])
            {
                if (folder.Deleted)
                {
                    return false;
                }
            }
            return true;
        }

        private StoreItem Item(BaseItemIdType id)
        {
            string key = (id as ItemIdType)?.Id;
            if (key != null && _Items.TryGetValue(key, out StoreItem item) && !item.Deleted && Live(_Folders[item.Data.ParentFolderId.Id]))
            {
                return item;
            }
            throw new StoreException(ResponseCodeType.ErrorItemNotFound, $"The item '{id}' was not found.");
        }

        private AttachmentType Attachment(RequestAttachmentIdType id, out ItemType owner)
        {
            foreach (StoreItem item in _Items.Values.Where(i => !i.Deleted && Live(_Folders[i.Data.ParentFolderId.Id])))
            {
                owner = item.Data;
                AttachmentType attachment = item.Data.Attachments?.FirstOrDefault(a => a.AttachmentId.Id == id?.Id);
                if (attachment != null)
                {
                    return attachment;
                }
            }
            throw new StoreException(ResponseCodeType.ErrorItemNotFound, $"The attachment '{id}' was not found.");
        }

        #endregion

        #region Storing

        private string WellKnown(DistinguishedFolderIdNameType name, BaseFolderType data, string parentId)
        {
            StoreFolder folder = AddFolder(data, parentId);
            folder.Distinguished = true;
            _WellKnown[name] = folder.Id;
            return folder.Id;
        }

        private StoreFolder AddFolder(BaseFolderType data, string parentId)
        {
            CheckName(parentId, data.DisplayName, null);
            data.FolderId = new FolderIdType(NewId()) { ChangeKey = NewChangeKey() };
            data.FolderClass = data.FolderClass ?? (data is CalendarFolderType ? "IPF.Appointment" : data is ContactsFolderType ? "IPF.Contact" : data is TasksFolderType ? "IPF.Task" : "IPF.Note");
            var folder = new StoreFolder { Data = data, ParentId = parentId };
            _Folders[folder.Id] = folder;
            return folder;
        }

        private void CheckName(string parentId, string name, StoreFolder self)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "A folder needs a display name.");
            }
            if (_Folders.Values.Any(f => f != self && !f.Deleted && f.ParentId == parentId && string.Equals(f.Data.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new StoreException(ResponseCodeType.ErrorFolderExists, $"A folder named '{name}' already exists there.");
            }
        }

        private StoreFolder CopyTree(StoreFolder source, string parentId)
        {
            StoreFolder copy = AddFolder(Copy(source.Data), parentId);
            foreach (StoreItem item in _Items.Values.Where(i => !i.Deleted && i.Data.ParentFolderId.Id == source.Id).ToList())
            {
                Add(Copy(item.Data), copy);
            }
            foreach (StoreFolder child in _Folders.Values.Where(f => !f.Deleted && f.ParentId == source.Id).ToList())
            {
                CopyTree(child, copy.Id);
            }
            return copy;
        }

        /// <summary>Stores the item in the folder with a new id, its creation and receipt time and new attachment ids.</summary>
        private ItemType Add(ItemType data, StoreFolder folder)
        {
            DateTime now = DateTime.UtcNow;
            data.ItemId = new ItemIdType(NewId());
            data.ParentFolderId = FolderId(folder);
            data.DateTimeCreated = data.DateTimeReceived = now;
            data.DateTimeCreatedSpecified = data.DateTimeReceivedSpecified = true;
            data.ItemClass = data.ItemClass ?? (data is CalendarItemType ? "IPM.Appointment" : data is ContactItemType ? "IPM.Contact" : data is TaskType ? "IPM.Task" : "IPM.Note");
            if (!data.IsDraftSpecified)
            {
                data.IsDraft = data is MessageType;
                data.IsDraftSpecified = true;
            }
            if (data is MessageType message && !message.IsReadSpecified)
            {
                message.IsRead = message.IsReadSpecified = true;
            }
            foreach (AttachmentType attachment in data.Attachments ?? new AttachmentType[0])
            {
                attachment.AttachmentId = new AttachmentIdType { Id = NewId() };
            }
            Changed(data);
            _Items[data.ItemId.Id] = new StoreItem { Data = data };
            return data;
        }

        /// <summary>Recomputes what the server derives from an item and gives it a new change key.</summary>
        private static void Changed(ItemType data)
        {
            data.HasAttachments = data.Attachments != null && data.Attachments.Length != 0;
            // Size here counts only the UTF-8 bytes of subject, body and MIME text plus file
            // attachment contents, so it differs from the size Exchange reports, which covers all
            // of the item's properties.
            data.Size = Encoding.UTF8.GetByteCount(data.Subject + data.Body?.Value + data.MimeContent?.Value)
                + (data.Attachments ?? new AttachmentType[0]).Sum(a => (a as FileAttachmentType)?.Content?.Length ?? 0);
            data.HasAttachmentsSpecified = data.SizeSpecified = true;
            data.ItemId.ChangeKey = NewChangeKey();
            if (data is CalendarItemType appointment)
            {
                appointment.IsMeeting = Attendees(appointment).Any();
                appointment.IsRecurring = appointment.Recurrence != null;
                appointment.CalendarItemType1 = appointment.IsRecurring ? CalendarItemTypeType.RecurringMaster : CalendarItemTypeType.Single;
                appointment.UID = appointment.UID ?? NewId();
                appointment.IsMeetingSpecified = appointment.IsRecurringSpecified = appointment.CalendarItemType1Specified = true;
                appointment.IsCancelledSpecified = appointment.MeetingRequestWasSentSpecified = appointment.AppointmentSequenceNumberSpecified = true;
            }
            if (data is TaskType task)
            {
                task.IsComplete = task.StatusSpecified && task.Status == TaskStatusType.Completed;
                task.IsCompleteSpecified = true;
            }
        }

        private static IEnumerable<AttendeeType> Attendees(CalendarItemType appointment) =>
            new[] { appointment.RequiredAttendees, appointment.OptionalAttendees, appointment.Resources }.SelectMany(list => list ?? new AttendeeType[0]);

        /// <summary>
        /// Sends a meeting message about the appointment (its subject, body and organizer) to the given
        /// attendees, keeping a copy in Sent Items when asked; the appointment records that it was sent.
        /// </summary>
        private void SendMeetingMessage(CalendarItemType appointment, string itemClass, string subjectPrefix, IEnumerable<AttendeeType> attendees, bool saveCopy)
        {
            EmailAddressType[] to = attendees.Select(a => Copy(a.Mailbox)).Where(m => m != null).ToArray();
            if (to.Length == 0)
            {
                return;
            }
            var message = new MessageType
            {
                ItemClass = itemClass, Subject = subjectPrefix + appointment.Subject, Body = Copy(appointment.Body),
                From = Copy(appointment.Organizer), ToRecipients = to,
            };
            Send(message);
            if (saveCopy)
            {
                Add(message, Target(null, DistinguishedFolderIdNameType.sentitems));
            }
            appointment.MeetingRequestWasSent = true;
        }

        /// <summary>
        /// Delivers a message to the inbox of each To, Cc and Bcc address: to the mailbox of the same Url whose
        /// name is the address, or failing that whose user part is the address's user part, else to a new
        /// mailbox named by the address. The sender's copy is marked sent.
        /// </summary>
        private void Send(ItemType data)
        {
            MessageType message = data as MessageType ?? throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "Only messages can be sent.");
            List<string> recipients = new[] { message.ToRecipients, message.CcRecipients, message.BccRecipients }
                .SelectMany(list => list ?? new EmailAddressType[0])
                .Select(address => address?.EmailAddress).Where(address => !string.IsNullOrEmpty(address))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (recipients.Count == 0)
            {
                throw new StoreException(ResponseCodeType.ErrorInvalidRecipients, "The message has no recipients.");
            }
            message.From = message.From ?? message.Sender ?? new SingleRecipientType { Item = new EmailAddressType { EmailAddress = _Name } };
            message.Sender = message.Sender ?? message.From;
            message.DateTimeSent = DateTime.UtcNow;
            message.DateTimeSentSpecified = message.IsDraftSpecified = true;
            message.IsDraft = false;
            foreach (string address in recipients)
            {
                // A recipient with no mailbox gets one created here, and a mailbox also matches on
                // the user part of the address alone; Exchange delivers only to recipients it
                // knows and answers the rest with a non-delivery report.
                ExchangeStore mailbox = Mailboxes.Values.FirstOrDefault(m => SameUrl(m) && string.Equals(m._Name, address, StringComparison.OrdinalIgnoreCase))
                    ?? Mailboxes.Values.FirstOrDefault(m => SameUrl(m) && string.Equals(UserPart(m._Name), UserPart(address), StringComparison.OrdinalIgnoreCase))
                    ?? Open(_Url, address);
                MessageType copy = Copy(message);
                copy.BccRecipients = null;
                copy.IsRead = false;
                copy.IsReadSpecified = true;
                mailbox.Add(copy, mailbox.Folder(new DistinguishedFolderIdType { Id = DistinguishedFolderIdNameType.inbox }));
            }
        }

        private bool SameUrl(ExchangeStore other) => string.Equals(other._Url, _Url, StringComparison.OrdinalIgnoreCase);

        private static string UserPart(string name)
        {
            name = name.Substring(name.LastIndexOf('\\') + 1);
            int at = name.IndexOf('@');
            return at < 0 ? name : name.Substring(0, at);
        }

        #endregion

        #region Shapes

        /// <summary>
        /// The item as the shape asks: IdOnly is the id alone, Default all fields but the body, AllProperties
        /// all fields; attachments come without content (and not at all when there are none), extended fields and the
        /// MIME content only when asked for.
        /// </summary>
        private ItemType ShapeItem(ItemType data, ItemResponseShapeType shape, bool withMime)
        {
            ItemType full = Copy(data);
            full.MimeContent = Mime(data);
            full.Attachments = full.Attachments?.Length > 0 ? full.Attachments : null;
            foreach (FileAttachmentType file in (full.Attachments ?? new AttachmentType[0]).OfType<FileAttachmentType>())
            {
                file.Content = null;
            }
            DefaultShapeNamesType baseShape = shape?.BaseShape ?? DefaultShapeNamesType.IdOnly;
            ItemType result = Shape(full, baseShape, shape?.AdditionalProperties);
            if (baseShape != DefaultShapeNamesType.IdOnly && !Requested(shape, UnindexedFieldURIType.itemMimeContent))
            {
                result.MimeContent = null;
            }
            if (baseShape == DefaultShapeNamesType.Default && !Requested(shape, UnindexedFieldURIType.itemBody))
            {
                result.Body = null;
            }
            if (withMime && shape != null && shape.IncludeMimeContent)
            {
                result.MimeContent = full.MimeContent;
            }
            return result;
        }

        private static bool Requested(ItemResponseShapeType shape, UnindexedFieldURIType field) =>
            shape.AdditionalProperties != null && shape.AdditionalProperties.OfType<PathToUnindexedFieldType>().Any(path => path.FieldURI == field);

        /// <summary>The folder as the shape asks; a folder of mail reports its count of unread messages.</summary>
        private BaseFolderType ShapeFolder(StoreFolder folder, FolderResponseShapeType shape)
        {
            BaseFolderType full = Copy(folder.Data);
            if (full is FolderType counted)
            {
                // Only UnreadCount is computed; TotalCount and ChildFolderCount are left as
                // stored, while Exchange reports both for a folder.
                counted.UnreadCount = _Items.Values.Count(i => !i.Deleted && i.Data.ParentFolderId.Id == folder.Id && i.Data is MessageType m && m.IsReadSpecified && !m.IsRead);
                counted.UnreadCountSpecified = true;
            }
            return Shape(full, shape?.BaseShape ?? DefaultShapeNamesType.IdOnly, shape?.AdditionalProperties);
        }

        /// <summary>From a private copy of an item or folder: its id alone or all its fields, without extended fields, plus the additional paths.</summary>
        private static T Shape<T>(T full, DefaultShapeNamesType baseShape, BasePathToElementType[] additional)
            where T : class
        {
            T result = baseShape == DefaultShapeNamesType.IdOnly ? IdOnly(full) : Copy(full);
            SetExtended(result, null);
            foreach (BasePathToElementType path in additional ?? new BasePathToElementType[0])
            {
                if (path is PathToExtendedFieldType extendedPath)
                {
                    CheckPath(extendedPath);
                    ExtendedPropertyType value = GetExtended(full)?.FirstOrDefault(e => extendedPath.Equals(e.ExtendedFieldURI));
                    if (value != null)
                    {
                        SetExtended(result, (GetExtended(result) ?? new ExtendedPropertyType[0])
                            .Append(new ExtendedPropertyType { ExtendedFieldURI = Copy(extendedPath), Item = Copy(value.Item) }).ToArray());
                    }
                    continue;
                }
                PropertyInfo member = path is PathToIndexedFieldType indexedPath
                    ? full.GetType().GetProperty(Dictionary(indexedPath.FieldURI).List)
                    : Member(full, ((PathToUnindexedFieldType)path).FieldURI.ToString());
                if (member != null)
                {
                    Write(result, member, Copy(Read(full, member)));
                }
            }
            return result;
        }

        /// <summary>An object of the same class holding only the id.</summary>
        private static T IdOnly<T>(T data)
            where T : class
        {
            T result = (T)Activator.CreateInstance(data.GetType());
            PropertyInfo id = data.GetType().GetProperty(data is ItemType ? nameof(ItemType.ItemId) : nameof(BaseFolderType.FolderId));
            id.SetValue(result, Copy(id.GetValue(data)));
            return result;
        }

        /// <summary>The item's MIME content (base64 text) as stored, else a plain message made of its subject, date and body.</summary>
        private static MimeContentType Mime(ItemType data)
        {
            if (data.MimeContent != null)
            {
                return Copy(data.MimeContent);
            }
            // The MIME text built here holds only subject, date and body, with no From, To or
            // other headers, unlike the full message Exchange exports.
            var text = new StringBuilder();
            text.Append("Subject: ").Append(data.Subject).Append("\r\n");
            text.Append("Date: ").Append((data.DateTimeSentSpecified ? data.DateTimeSent : data.DateTimeCreated).ToUniversalTime().ToString("r", CultureInfo.InvariantCulture)).Append("\r\n");
            text.Append("MIME-Version: 1.0\r\n");
            text.Append("Content-Type: ").Append(data.Body?.BodyType1 == BodyTypeType.HTML ? "text/html" : "text/plain").Append("; charset=utf-8\r\n\r\n");
            text.Append(data.Body?.Value);
            return new MimeContentType { CharacterSet = "UTF-8", Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(text.ToString())) };
        }

        private static ArrayOfRealItemsType Items(params ItemType[] items) => new ArrayOfRealItemsType { Items = items };

        private static FolderIdType FolderId(StoreFolder folder) => Copy(folder.Data.FolderId);

        #endregion

        #region Fields

        /// <summary>Applies a Set or Delete change of one field to an item or folder.</summary>
        private static void Apply(object target, ChangeDescriptionType update, object source)
        {
            if (update is SetItemFieldType || update is SetFolderFieldType)
            {
                if (source == null)
                {
                    throw new StoreException(ResponseCodeType.ErrorInvalidPropertySet, "The change carries no value.");
                }
                Set(target, update.Item, source);
            }
            else if (update is DeleteItemFieldType || update is DeleteFolderFieldType)
            {
                Delete(target, update.Item);
            }
            else
            {
                throw new StoreException(ResponseCodeType.ErrorInvalidRequest, $"The change {update?.GetType().Name} is not supported.");
            }
        }

        /// <summary>Copies the field at the path from the change's item or folder to the stored one.</summary>
        private static void Set(object target, BasePathToElementType path, object source)
        {
            switch (path)
            {
                case PathToUnindexedFieldType unindexed:
                    PropertyInfo member = Member(target, unindexed.FieldURI.ToString());
                    if (member == null || !member.DeclaringType.IsInstanceOfType(source))
                    {
                        throw new StoreException(ResponseCodeType.ErrorInvalidPropertySet, $"{unindexed.FieldURI} cannot be set on {target.GetType().Name}.");
                    }
                    Write(target, member, Read(source, member));
                    break;

                case PathToExtendedFieldType extended:
                    ExtendedPropertyType value = Checked(GetExtended(source))?.FirstOrDefault(e => extended.Equals(e.ExtendedFieldURI))
                        ?? throw new StoreException(ResponseCodeType.ErrorInvalidExtendedProperty, "The change carries no value for the extended field.");
                    SetExtended(target, (GetExtended(target) ?? new ExtendedPropertyType[0]).Where(e => !extended.Equals(e.ExtendedFieldURI)).Append(value).ToArray());
                    break;

                case PathToIndexedFieldType indexed:
                    var (list, field) = Dictionary(indexed.FieldURI);
                    object entry = Entry(source, list, indexed.FieldIndex, false)
                        ?? throw new StoreException(ResponseCodeType.ErrorInvalidPropertySet, $"The change carries no {indexed.FieldURI} entry {indexed.FieldIndex}.");
                    object stored = Entry(target, list, indexed.FieldIndex, true);
                    PropertyInfo fieldMember = stored.GetType().GetProperty(field);
                    fieldMember.SetValue(stored, fieldMember.GetValue(entry));
                    break;

                default:
                    throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "The change names no field.");
            }
        }

        /// <summary>Clears the field at the path; an entry of a dictionary goes once all its fields are empty.</summary>
        private static void Delete(object target, BasePathToElementType path)
        {
            switch (path)
            {
                case PathToUnindexedFieldType unindexed:
                    Write(target, Member(target, unindexed.FieldURI.ToString())
                        ?? throw new StoreException(ResponseCodeType.ErrorInvalidPropertySet, $"{unindexed.FieldURI} cannot be deleted on {target.GetType().Name}."), null);
                    break;

                case PathToExtendedFieldType extended:
                    SetExtended(target, GetExtended(target)?.Where(e => !extended.Equals(e.ExtendedFieldURI)).ToArray());
                    break;

                case PathToIndexedFieldType indexed:
                    var (list, field) = Dictionary(indexed.FieldURI);
                    object entry = Entry(target, list, indexed.FieldIndex, false);
                    if (entry != null)
                    {
                        entry.GetType().GetProperty(field).SetValue(entry, null);
                        if (entry.GetType().GetProperties().Where(p => p.PropertyType == typeof(string)).All(p => p.GetValue(entry) == null))
                        {
                            PropertyInfo member = target.GetType().GetProperty(list);
                            SetList(target, member, ((Array)member.GetValue(target)).Cast<object>().Where(e => e != entry));
                        }
                    }
                    break;

                default:
                    throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "The change names no field.");
            }
        }

        /// <summary>The member an unindexed path names: the part after its lower-case prefix (contactsGivenName -> GivenName).</summary>
        private static PropertyInfo Member(object target, string uri)
        {
            int prefix = 0;
            while (prefix < uri.Length && char.IsLower(uri[prefix]))
            {
                prefix++;
            }
            return target.GetType().GetProperty(uri.Substring(prefix));
        }

        /// <summary>The contact's dictionary an indexed path points into, and the field of its entries.</summary>
        private static (string List, string Field) Dictionary(DictionaryURIType uri)
        {
            string name = uri.ToString().Substring("contacts".Length);
            return name == "PhoneNumber" ? ("PhoneNumbers", "Value") : name == "EmailAddress" ? ("EmailAddresses", "Value")
                : ("PhysicalAddresses", name.Substring("PhysicalAddress".Length));
        }

        /// <summary>The dictionary entry with that key, added when asked to create it.</summary>
        private static object Entry(object target, string list, string key, bool create)
        {
            PropertyInfo member = target.GetType().GetProperty(list);
            if (member == null)
            {
                return create ? throw new StoreException(ResponseCodeType.ErrorInvalidPropertySet, $"{target.GetType().Name} has no {list}.") : (object)null;
            }
            Array entries = (Array)member.GetValue(target) ?? Array.CreateInstance(member.PropertyType.GetElementType(), 0);
            object entry = entries.Cast<object>().FirstOrDefault(e => e.GetType().GetProperty("Key").GetValue(e).ToString() == key);
            if (entry != null || !create)
            {
                return entry;
            }
            PropertyInfo keyMember = member.PropertyType.GetElementType().GetProperty("Key");
            if (!Enum.TryParse(keyMember.PropertyType, key, out object keyValue))
            {
                throw new StoreException(ResponseCodeType.ErrorInvalidPropertySet, $"'{key}' is no key of {list}.");
            }
            entry = Activator.CreateInstance(member.PropertyType.GetElementType());
            keyMember.SetValue(entry, keyValue);
            SetList(target, member, entries.Cast<object>().Append(entry));
            return entry;
        }

        private static void SetList(object target, PropertyInfo member, IEnumerable<object> entries)
        {
            object[] items = entries.ToArray();
            Array array = Array.CreateInstance(member.PropertyType.GetElementType(), items.Length);
            Array.Copy(items, array, items.Length);
            member.SetValue(target, array);
        }

        /// <summary>The member's value, or null when its *Specified flag says it has none.</summary>
        private static object Read(object target, PropertyInfo member)
        {
            PropertyInfo specified = target.GetType().GetProperty(member.Name + "Specified");
            return specified != null && !(bool)specified.GetValue(target) ? null : member.GetValue(target);
        }

        /// <summary>Sets the member and its *Specified flag; null clears both.</summary>
        private static void Write(object target, PropertyInfo member, object value)
        {
            member.SetValue(target, value ?? (member.PropertyType.IsValueType ? Activator.CreateInstance(member.PropertyType) : null));
            target.GetType().GetProperty(member.Name + "Specified")?.SetValue(target, value != null);
        }

        private static ExtendedPropertyType[] GetExtended(object data) =>
            data is ItemType item ? item.ExtendedProperty : ((BaseFolderType)data).ExtendedProperty;

        private static void SetExtended(object data, ExtendedPropertyType[] value)
        {
            if (data is ItemType item)
            {
                item.ExtendedProperty = value;
            }
            else
            {
                ((BaseFolderType)data).ExtendedProperty = value;
            }
        }

        /// <summary>The extended fields without empty entries, each checked: a valid path, and a single value or a list as its type says.</summary>
        private static ExtendedPropertyType[] Checked(ExtendedPropertyType[] properties)
        {
            ExtendedPropertyType[] result = properties?.Where(p => p != null).ToArray();
            foreach (ExtendedPropertyType property in result ?? new ExtendedPropertyType[0])
            {
                CheckPath(property.ExtendedFieldURI);
                bool multiValued = property.ExtendedFieldURI.PropertyType.ToString().EndsWith("Array", StringComparison.Ordinal);
                if (multiValued ? !(property.Item is NonEmptyArrayOfPropertyValuesType) : !(property.Item is string))
                {
                    throw new StoreException(ResponseCodeType.ErrorInvalidExtendedProperty, $"The value of an extended field of type {property.ExtendedFieldURI.PropertyType} is not valid.");
                }
            }
            return result;
        }

        /// <summary>An extended path names a property tag alone, or a property set with an id or a name.</summary>
        private static void CheckPath(PathToExtendedFieldType path)
        {
            bool tag = !string.IsNullOrEmpty(path?.PropertyTag);
            bool set = path != null && (path.DistinguishedPropertySetIdSpecified || !string.IsNullOrEmpty(path.PropertySetId));
            bool named = path != null && (path.PropertyIdSpecified || !string.IsNullOrEmpty(path.PropertyName));
            if (tag ? set || named : !(set && named))
            {
                throw new StoreException(ResponseCodeType.ErrorInvalidExtendedProperty, "The path of an extended field is not valid.");
            }
        }

        #endregion

        #region Restrictions

        private static bool InView(ItemType item, CalendarViewType view) =>
            item is CalendarItemType appointment && appointment.StartSpecified && appointment.EndSpecified
            && appointment.Start.ToUniversalTime() < view.EndDate.ToUniversalTime() && appointment.End.ToUniversalTime() > view.StartDate.ToUniversalTime();

        /// <summary>Evaluates a restriction; a comparison holds when any value of the field compares as asked with the constant.</summary>
        private static bool Matches(ItemType item, SearchExpressionType expression)
        {
            switch (expression)
            {
                case AndType and:
                    return (and.Items ?? new SearchExpressionType[0]).All(e => Matches(item, e));
                case OrType or:
                    return (or.Items ?? new SearchExpressionType[0]).Any(e => Matches(item, e));
                case NotType not:
                    return !Matches(item, not.Item);
                case TwoOperandExpressionType comparison:
                    string constant = (comparison.FieldURIOrConstant?.Item as ConstantValueType)?.Value
                        ?? throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "A comparison needs a constant.");
                    return Values(item, comparison.Item).Any(value =>
                    {
                        int order = Compare(value, constant);
                        return comparison is IsEqualToType ? order == 0
                            : comparison is IsGreaterThanType ? order > 0
                            : comparison is IsGreaterThanOrEqualToType ? order >= 0
                            : comparison is IsLessThanType ? order < 0
                            : order <= 0;
                    });
                // Contains, Excludes and Exists restrictions fall here and give
                // ErrorInvalidRequest in this stub, though Exchange evaluates them.
                default:
                    throw new StoreException(ResponseCodeType.ErrorInvalidRequest, $"The restriction {expression?.GetType().Name} is not supported.");
            }
        }

        /// <summary>The values of the field at the path, each serialised as the client serialises a constant.</summary>
        private static IEnumerable<string> Values(ItemType item, BasePathToElementType path)
        {
            object value;
            switch (path)
            {
                case PathToUnindexedFieldType unindexed:
                    PropertyInfo member = Member(item, unindexed.FieldURI.ToString());
                    value = member == null ? null : Read(item, member);
                    break;
                case PathToExtendedFieldType extended:
                    value = item.ExtendedProperty?.FirstOrDefault(e => extended.Equals(e.ExtendedFieldURI))?.Item;
                    value = value is NonEmptyArrayOfPropertyValuesType list ? list.Items : value;
                    break;
                case PathToIndexedFieldType indexed:
                    var (name, field) = Dictionary(indexed.FieldURI);
                    object entry = Entry(item, name, indexed.FieldIndex, false);
                    value = entry?.GetType().GetProperty(field).GetValue(entry);
                    break;
                default:
                    throw new StoreException(ResponseCodeType.ErrorInvalidRequest, "A comparison needs a field.");
            }
            IEnumerable<object> values = value is Array array && !(value is byte[]) ? array.Cast<object>() : new[] { value };
            return values.Select(Serialize).Where(v => v != null);
        }

        /// <summary>Enum as its number, date as UTC xs:dateTime, bool as 1/0, bytes as base64, body and address as their text, else invariant text.</summary>
        private static string Serialize(object value)
        {
            switch (value)
            {
                case Enum e:
                    return Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()), CultureInfo.InvariantCulture).ToString();
                case DateTime date:
                    return XmlConvert.ToString(date.ToUniversalTime(), XmlDateTimeSerializationMode.Utc);
                case bool flag:
                    return flag ? "1" : "0";
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                case BodyType body:
                    return body.Value;
                case SingleRecipientType recipient:
                    return recipient.Item?.EmailAddress;
                case EmailAddressType address:
                    return address.EmailAddress;
                default:
                    return string.Format(CultureInfo.InvariantCulture, "{0}", value);
            }
        }

        /// <summary>Orders two serialised values: as numbers, as dates, else as text ignoring case.</summary>
        private static int Compare(string value, string constant)
        {
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal x)
                && decimal.TryParse(constant, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal y))
            {
                return x.CompareTo(y);
            }
            const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK";
            if (DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime a)
                && DateTime.TryParseExact(constant, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime b))
            {
                return a.CompareTo(b);
            }
            return string.Compare(value, constant, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Helpers

        /// <summary>One response message per input, each Success or the error raised for that input.</summary>
        private static TResponse Respond<TResponse, TInput, TMessage>(TInput[] inputs, Action<TInput, TMessage> answer)
            where TResponse : BaseResponseMessageType, new()
            where TMessage : ResponseMessageType, new()
        {
            if (inputs == null || inputs.Length == 0)
            {
                throw new StoreException(ResponseCodeType.ErrorSchemaValidation, "The request names nothing to work on.");
            }
            var messages = new List<ResponseMessageType>();
            foreach (TInput input in inputs)
            {
                var message = new TMessage { ResponseClass = ResponseClassType.Success, ResponseCode = ResponseCodeType.NoError };
                try
                {
                    answer(input, message);
                }
                catch (StoreException e)
                {
                    message = new TMessage { ResponseClass = ResponseClassType.Error, ResponseCode = e.Code, MessageText = e.Message };
                }
                message.ResponseCodeSpecified = true;
                messages.Add(message);
            }
            return new TResponse { ResponseMessages = new ArrayOfResponseMessagesType { Items = messages.ToArray() } };
        }

        private static SoapException Fault(ResponseCodeType code, string message)
        {
            var document = new XmlDocument();
            XmlElement detail = document.CreateElement("detail");
            document.AppendChild(detail);
            detail.AppendChild(document.CreateElement("e", "ResponseCode", ErrorNamespace)).InnerText = code.ToString();
            detail.AppendChild(document.CreateElement("e", "Message", ErrorNamespace)).InnerText = message;
            return new SoapException(message, detail);
        }

        /// <summary>
        /// Ids here are the 32 hex digits of a new GUID, unlike the longer base64 ids Exchange
        /// issues.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// Change keys here come from one counter shared by every mailbox, written as at least
        /// eight hex digits, unlike the base64 change keys of Exchange.
        /// </summary>
        private static string NewChangeKey() => (++_LastChange).ToString("x8", CultureInfo.InvariantCulture);

        /// <summary>A deep copy: proxy objects and arrays are copied member by member, strings and values shared.</summary>
        public static T Copy<T>(T value) => (T)CopyObject(value);

        private static object CopyObject(object value)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is XmlNode node)
            {
                return node.CloneNode(true);
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyObject(array.GetValue(i)), i);
                    }
                }
                return copy;
            }
            object result = MemberwiseCloneMethod.Invoke(value, null);
            for (Type type = value.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.FieldType.IsValueType)
                    {
                        field.SetValue(result, CopyObject(field.GetValue(value)));
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
