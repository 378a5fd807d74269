/*
 * Builds data-model nodes for a device reached through a CommConnection. SetPrimaryConnectionType
 * is the core step: it matches registered CommIdCreator instances against the connection's
 * supported types, obtains a sample ModuleId, and writes the chosen type into
 * comm.PrimaryConnectionType. CreateNode and CreateDatabase then run the same pipeline: check the
 * connection, pick the type, create an initialized node, Initialize it, upload config data, and
 * check TotalInitResult. CanCreateNode only runs the type selection as a probe. Most failures come
 * back as result objects, while argument errors are thrown before any work starts.
 */
namespace BRIROTO.DataModel.UseComm
{
	using System;
	using System.Collections.Generic;
	using BRIROTO.BasicObjects;
	using BRIROTO.Comm;
    using ElnoVan;
    using log4net;
    using My.Resources;


	public sealed class CommNodeCreator: NodeCreator
	{
        static private ILog logger = log4net.LogManager.GetLogger(typeof(CommNodeCreator));

		/// <summary>
		/// Entry point for a general IConnection. The `as` cast turns a connection that is not a
		/// CommConnection into null, so the typed overload then throws ArgumentNullException for
		/// "comm" instead of an invalid-cast error.
		/// </summary>
		public override ResponseMessage<INode> CreateNode(LongTaskData taskData, INode baseCache, IConnection connection, Guid primaryConnectionType, ForceReloadOptions forceRecreate)
		{
			if ( ReferenceEquals(connection,null) )
			{
				throw new ArgumentNullException("connection","connection cannot be null");
			}
			if ( ReferenceEquals(baseCache,null) == false && baseCache as Node == null )
			{
				throw new ArgumentException("baseCache must be a Node.  It cannot be just any class that inherits from INode");
			}
			CommConnection comm = connection as CommConnection;
			return this.CreateNode(taskData,baseCache,comm,primaryConnectionType,forceRecreate);
		}

        /// <summary>
        /// A connection that is already open must already point at connectionPath, or the call
        /// throws. A closed connection is opened on connectionPath here and stays open after the
        /// probe. An open failure is returned before any creator is consulted.
        /// </summary>
        public override ResponseMessage<bool> CanCreateNode(IConnection connection, string connectionPath)
        {
            if ((connection as CommConnection) == null)
            {
                throw new ArgumentException("connection must be a Comm");
            }
            if ((connection as CommConnection).IsConnected == true)
            {
                if ((connection as CommConnection).ConnectionPath != connectionPath)
                {
                    throw new InvalidOperationException("Cannot change the connection of an already connected Comm.");
                }
            }
            else
            {       //Connect a comm and try to create a node
                ResultInfo result = (connection as CommConnection).Open(connectionPath);
                if (result.IsSuccess == false)
                {   //Could not connect the comm
                    return new ResponseMessage<bool>(result);
                }
            }
            return CanCreateNode(connection as CommConnection);
        }

	    /// <summary>
	    /// The class has no instance fields, only the static logger, so a fresh instance is a
	    /// complete clone.
	    /// </summary>
	    protected override NodeCreator CloneWithoutData()
		{
			return new CommNodeCreator();
		}

		/// <summary>
		/// Create node connected on a CommConnection
		/// </summary>
        public ResponseMessage<INode> CreateNode(LongTaskData taskData, INode baseCache, CommConnection comm, Guid primaryConnectionType, ForceReloadOptions forceRecreate)
		{
			// A null comm throws rather than returning a failure. baseCache may be null, but if it
			// is given it must be a concrete Node, because it is later cast to Node for
			// CreateInitializedNode.
			if ( ReferenceEquals(comm, null) )
			{
                throw new ArgumentNullException("comm", "Comm cannot be null");
			}
			if ( ReferenceEquals(baseCache, null) == false && baseCache as Node == null )
			{
                throw new ArgumentException("baseCache must be a Node.  It cannot be just any class that inherits from INode");
			}
			try
			{
                // This overload never opens the connection; the caller must have opened it
                // already, for example through CanCreateNode(IConnection, string).
                if (comm.IsConnected == false)
                {
                    ResultInfo resultInfo = new ResultInfo(CommonStrings.BrokenConnectionError());
                    return new ResponseMessage<INode>(resultInfo);
                }

                ResultInfo result;
                ModuleId id;
                // Side effect: on success comm.PrimaryConnectionType is overwritten with the
                // chosen type. Guid.Empty lets any supported type win; a specific Guid limits the
                // search to creators of that type.
                result = this.SetPrimaryConnectionType(comm, primaryConnectionType, out id);
                if (result.IsSuccess == false)
                {
                    return new ResponseMessage<INode>(result);
                }

                ResponseMessage<Node> nodeResponse = this.CreateInitializedNode((Node)baseCache, id, comm);
                if (nodeResponse.ResultInfo.IsSuccess == false)
                {
                    return new ResponseMessage<INode>(nodeResponse);
                }
                Node newNode = nodeResponse.ResponseData;
                // A successful response with no node is treated as an unsupported device, and the
                // error names the connection path.
                if (newNode == null)
                {
                    ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.Unsupported_Header, string.Format(Resources.Unsupported_Message, comm.ConnectionPath));

                    return new ResponseMessage<INode>(new ResultInfo(errorText));
                }
				// The node is initialized before its config data is uploaded. A null taskData or
				// ProgressTask raises an exception at the next line, which the catch below turns
				// into an exception response.
				newNode.Initialize();

				taskData.ProgressTask.UpdateCompletion(null);
				result = newNode.UploadConfigData(taskData, forceRecreate).ResultInfo;

				if ( result.IsSuccess == false )
				{
                    result.ErrorMessage.Header = Resources.ErrorMakingNode;
					// Cleanup on failure: if a base cache was supplied, its child cache is
					// separated; otherwise the new node is disposed so it is never handed out half
					// built.
					if ( ReferenceEquals(baseCache,null) == false )
					{
						baseCache.SeparateChildCache(true);
					}
					else
					{
						newNode.Dispose();
					}
					return new ResponseMessage<INode>(result);
				}

				// The upload can succeed while node initialization still reports a failure, so
				// TotalInitResult is checked separately. Here the error header is left as it is,
				// unlike the upload failure above.
				result = newNode.TotalInitResult;
				if ( result.IsSuccess == false )
				{
					if ( ReferenceEquals(baseCache,null) == false )
					{
						baseCache.SeparateChildCache(true);
					}
					else
					{
						newNode.Dispose();
					}
					return new ResponseMessage<INode>(result);
				}

				return new ResponseMessage<INode>(newNode, DateTime.UtcNow);
			}
			catch( Exception ex )
			{
				// Unexpected exceptions are logged and returned inside the response, not rethrown.
				// Only the argument checks above the try can escape to the caller.
				if ( logger.IsErrorEnabled )
				{
					logger.Error("Unexpected exception: CreateNode",ex);
				}
				return new ResponseMessage<INode>(ex);
			}
			finally
			{
				// Runs on every exit path, including success and the early returns: a throwaway
				// TempNode is bound to comm and disposed at once.
				TempNode node = new TempNode();
				node.SetConnection(comm);
				node.Dispose();
			}
            
		}

        /// <summary>
        /// Same pipeline as CreateNode, with two differences: the upload is always forced to
        /// recreate, and on success the result is whatever CreateLanguageDbs returns. The node
        /// itself is not handed back, and exceptions come back as an ExceptionResult.
        /// </summary>
        public ResultInfo CreateDatabase(LongTaskData taskData, INode baseCache, CommConnection comm, Guid primaryConnectionType, DbLanguagesToCreate langs)
        {
            if (ReferenceEquals(comm, null))
            {
                throw new ArgumentNullException("comm", "Comm cannot be null");
            }
            if (ReferenceEquals(baseCache, null) == false && baseCache as Node == null)
            {
                throw new ArgumentException("baseCache must be a Node.  It cannot be just any class that inherits from INode");
            }
            try
            {
                if (comm.IsConnected == false)
                {
                    return  new ResultInfo(CommonStrings.BrokenConnectionError());
                }

                ResultInfo result;
                ModuleId id;
                result = this.SetPrimaryConnectionType(comm, primaryConnectionType, out id);
                if (result.IsSuccess == false)
                {
                    return result;
                }

                ResponseMessage<Node> nodeResponse = this.CreateInitializedNode((Node)baseCache, id, comm);
                if (nodeResponse.ResultInfo.IsSuccess == false)
                {
                    return nodeResponse.ResultInfo;
                }
                Node newNode = nodeResponse.ResponseData;
                if (newNode == null)
                {
                    ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.Unsupported_Header, string.Format(Resources.Unsupported_Message, comm.ConnectionPath));

                    return new ResultInfo(errorText);
                }
                newNode.Initialize();

                taskData.ProgressTask.UpdateCompletion(null);
                // forceRecreate is not a parameter here; the upload always uses
                // ForceReloadOptions.ForceRecreate.
                result = newNode.UploadConfigData(taskData, ForceReloadOptions.ForceRecreate).ResultInfo;

                if (result.IsSuccess == false)
                {
                    result.ErrorMessage.Header = Resources.ErrorMakingNode;
                    if (ReferenceEquals(baseCache, null) == false)
                    {
                        baseCache.SeparateChildCache(true);
                    }
                    else
                    {
                        newNode.Dispose();
                    }
                    return result;
                }

                result = newNode.TotalInitResult;
                if (result.IsSuccess == false)
                {
                    if (ReferenceEquals(baseCache, null) == false)
                    {
                        baseCache.SeparateChildCache(true);
                    }
                    else
                    {
                        newNode.Dispose();
                    }
                    return result;
                }

                // Only reached once both the upload and TotalInitResult have succeeded, so
                // language databases are created only on a fully initialized node.
                return newNode.CreateLanguageDbs(taskData, langs, true, false);
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Unexpected exception: CreateNode", ex);
                }
                return new ExceptionResult(ex);
            }
            finally
            {
                // As in CreateNode, this runs on every exit path.
                TempNode node = new TempNode();
                node.SetConnection(comm);
                node.Dispose();
            }

        }

        /// <summary>
        /// Probes support by running the full type selection with no type restriction. This also
        /// initializes the matching creators and, on success, sets comm.PrimaryConnectionType. Only
        /// a bool comes back; the ResultInfo explaining a false answer is dropped.
        /// </summary>
        public ResponseMessage<bool> CanCreateNode(CommConnection comm)
        {
            if (ReferenceEquals(comm, null))
            {
                throw new ArgumentNullException("comm", "Comm cannot be null");
            }
            try
            {
                if (comm.IsConnected == false)
                {
                    ResultInfo resultInfo = new ResultInfo(CommonStrings.BrokenConnectionError());
                    return new ResponseMessage<bool>(resultInfo);
                }

                ResultInfo result;
                ModuleId id;
                result = this.SetPrimaryConnectionType(comm, Guid.Empty, out id);
                return new ResponseMessage<bool>(result.IsSuccess, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Unexpected exception: CanCreateNode", ex);
                }
                return new ResponseMessage<bool>(ex);
            }
        }

        /// <summary>
        /// Guid.Empty means no restriction on which supported connection type may be chosen.
        /// </summary>
        public ResultInfo SetPrimaryConnectionType(CommConnection comm, out ModuleId id)
        {
            return SetPrimaryConnectionType(comm, Guid.Empty,  out id);
        }

        public ResultInfo SetPrimaryConnectionType(CommConnection comm, Guid primaryConnectionType, out ModuleId id)
        {
            // id stays null on every path except the two success returns.
            id = null;
            ResponseMessage<ModuleId> newIdResponse = null;
            IList<Guid> commTypes = comm.SupportedConnectionTypes;
            List<CommIdCreator> creators = InitialIdCreator.GetAllInitialIdCreators<CommIdCreator>();
            SortedList<Guid, ValuePair<CommIdCreator, ModuleId>> creatorList = new SortedList<Guid, ValuePair<CommIdCreator, ModuleId>>();
            ResponseMessage<List<Guid>> mapTypesResponse = null;
            // A creator is kept only if the comm supports its type and, when a type was requested,
            // its type matches that request. For each type only the first creator found is kept;
            // later ones are logged and ignored.
            foreach (CommIdCreator creator in creators)
            {   //Only find comms supported by both classes.
                if (commTypes.Contains(creator.PrimaryConnectionType))
                {
                    if (primaryConnectionType == Guid.Empty || creator.PrimaryConnectionType == primaryConnectionType)
                    {
                        if (creatorList.ContainsKey(creator.PrimaryConnectionType) == false)
                        {   //We can actually support this type of connection.
                            // Only kept creators are initialized, and every one of them is
                            // initialized before any CreateSampleId call in the loop below.
                            creator.Initialize(comm);
                            creatorList[creator.PrimaryConnectionType] = new ValuePair<CommIdCreator, ModuleId>(creator, null);
                        }
                        else
                        {
                            if (logger.IsErrorEnabled)
                            {
                                logger.Error("2 InitialConnection classes support the same CommType!");
                            }
                        }
                    }
                }
            }
            // No overlap between the comm's types and the creators' types: report unsupported,
            // naming the raw connection path.
            if (creatorList.Count == 0)
            {   //None of the supported connections by the comm object is supported
                ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.Unsupported_Header, string.Format(Resources.Unsupported_Message, comm.ConnectionPath));
                return new ResultInfo(errorText);
            }

            //Generate an id for each comm type that is supported by both the id and the comm object.
            bool foundPhysicalAdapter = false;
            // The keys of the SortedList are visited in Guid order, not registration order.
            // Example: the comm supports A and B, and each has a creator. A's sample id lists
            // preferred types [B], so B's creator makes the id and the comm is set to B. If A's
            // list were empty, A and its own id would be used.
            foreach (Guid startCommType in creatorList.Keys)
            {   //Loop through one id for each uniquely TYPED comm object (ex: if only 1 serial port, then only 1 id
                //that has a serial.
                try
                {
                    // An exception from this first sample-id attempt becomes a failed response,
                    // and the loop moves on to the next type.
                    newIdResponse = creatorList[startCommType].Value1.CreateSampleId();
                }
                catch (Exception ex)
                {
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error("Unexpected exception: SetPrimaryConnectionType: CreateSampleId", ex);
                    }
                    newIdResponse = new ResponseMessage<ModuleId>(new ExceptionResult(ex));
                }
                // A failed or null sample id skips this type and leaves foundPhysicalAdapter
                // unchanged.
                if (newIdResponse.ResultInfo.IsSuccess == true && newIdResponse.ResponseData != null)
                {   //Don't even bother with the CommType if an exception happened
                    mapTypesResponse = InitialIdCreator.GetPreferredConnectionTypes(newIdResponse.ResponseData);
                    if (mapTypesResponse.ResultInfo.IsSuccess == false)
                    {   //Some kind of problem getting mapTypes
                        // A failure while looking up preferred types ends the whole search at
                        // once, even if other types remain untried.
                        return mapTypesResponse.ResultInfo;
                    }
                    // Records that at least one type produced an id. This decides the final
                    // message: unsupported versus offline device.
                    foundPhysicalAdapter = true;
                    if (mapTypesResponse.ResponseData.Count > 0)
                    {   //Try to connect using the connection types the id has
                        foreach (Guid targetCommType in mapTypesResponse.ResponseData)
                        {
                            // Preferred types without a creator are skipped. Unlike the first
                            // attempt, this CreateSampleId call has no try, so an exception here
                            // leaves the method.
                            if (creatorList.TryGetValue(targetCommType, out var val))
                            {   //We have a shot at supporting this connection, try to use it.
                                newIdResponse = val.Value1.CreateSampleId();
                                if (newIdResponse.ResultInfo.IsSuccess == true && newIdResponse.ResponseData != null)
                                {
                                    comm.PrimaryConnectionType = targetCommType;
                                    id = newIdResponse.ResponseData;
                                    return ResultInfo.GetSuccessResult();
                                }
                            }
                        }
                    }
                    else
                    {   //No connection types associated with id, so use the current one
                        // An id with no preferred types is accepted on the type that produced it.
                        comm.PrimaryConnectionType = startCommType;
                        id = newIdResponse.ResponseData;
                        return ResultInfo.GetSuccessResult();
                    }
                }
            }
            // Reaching here means no type succeeded. The message uses the display path, so comm
            // must implement IConnectionDisplay, or the cast throws InvalidCastException.
            if (foundPhysicalAdapter == true)
            {
                ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.Unsupported_Header, string.Format(Resources.Unsupported_Message, ((IConnectionDisplay)comm).ConnectionPathDisplay));
                return new ResultInfo(errorText);
            }
            else
            {
                ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.OfflineDevice_Header, string.Format(Resources.OfflineDevice_Message, ((IConnectionDisplay)comm).ConnectionPathDisplay));
                return new ResultInfo(errorText);
            }
        }
    }
}
