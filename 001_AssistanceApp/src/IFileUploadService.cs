/*
 * The upload method returns void, so a caller learns the outcome only through the onSuccess or
 * onFailure callbacks it passes.
 */
using System;
using Newtonsoft.Json;

namespace AssistanceApp
{
    public interface IFileUploadService
    {
        void UploadFileToServerAsync(string accessToken, string universalId, string conversationID, string fileName, string filePath, Func<string> onSuccess, Func<string> onFailure);
    }
}
