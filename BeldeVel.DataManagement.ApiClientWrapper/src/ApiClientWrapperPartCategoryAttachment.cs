/*
 * Sends the ServerAttachedFileState update for an attachment on a part category, or on one of its
 * collection items, and turns the outcome into an attachment result.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        // ------ Attachments ------ //

       	private async Task<AddAttachmentResult> SetPartCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partCategoryId)
		{
			// AccountId and AttachedFileId come from the add-attachment response, so only that
			// response and the category id are needed.
			var updateServerStateResult = await UpdatePartCategoryAttachment(apiAddAttachedFileResponse.AccountId, partCategoryId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel("ServerAttachedFileState", "2")
				}
			});

			if (updateServerStateResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}
			else
			{
				// The failure keeps the response and category id with a null file path, which is
				// enough to send the same update again.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, partCategoryId, null);
			}
		}

        private async Task<AddCollectionItemAttachmentResult> SetPartCategoryCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partCategoryId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdatePartCategoryCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, partCategoryId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // Also keeps the collection name and item id so the same item route can be rebuilt
                // for another attempt.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, partCategoryId, collectionName, collectionItemId, null);
            }
        }
    }
}
