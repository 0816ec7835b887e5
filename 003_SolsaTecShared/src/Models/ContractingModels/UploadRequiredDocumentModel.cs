/*
 * Pairs one browser file with its byte limit so FluentValidation can check it. ErrorMessages fills
 * only through AddErrorMessage, not from the validator.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components.Forms;

namespace SolsaTec.Shared.Models.ContractingModels
{
    /// <summary>
    /// One file picked for a requirement upload, with the size limit it must keep.
    /// </summary>
    public class UploadRequiredDocumentModel
    {
        public UploadRequiredDocumentModel(IBrowserFile file, int maxFileSize)
        {
            File = file;
            MaxFileSize = maxFileSize;
        }

        public IBrowserFile File { get; }
        public int MaxFileSize { get; }
        public List<string> ErrorMessages { get; } = new();

        public void AddErrorMessage(string message) => ErrorMessages.Add(message);
    }

    public class UploadRequiredDocumentModelValidator : AbstractValidator<UploadRequiredDocumentModel>
    {
        public UploadRequiredDocumentModelValidator()
        {
            RuleFor(m => m.File).NotNull();
            // When skips a null file, so File.Size is not read on null. The message floors to
            // whole megabytes, so 5242879 bytes shows as 4 MB.
            RuleFor(m => m.File.Size).LessThanOrEqualTo(m => m.MaxFileSize).When(m => m.File is not null)
                .WithMessage(m => $"{m.File.Name} is larger than {m.MaxFileSize / 1024 / 1024} MB.");
        }
    }
}
