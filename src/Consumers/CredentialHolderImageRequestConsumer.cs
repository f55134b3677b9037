/*
 * Answers requests for a credential holder's photo, optionally scaled to fit a maximum width and
 * height. The keys of the caller's granted divisions are passed with the holder id to
 * ICredentialHolderService.GetPhotoAsync. A found photo goes through ResizeImage, which decodes it
 * and calls ScaleImage to fit the limits while keeping its aspect ratio, and the bytes are wrapped
 * in a broker Image whose content type depends on whether they were re-encoded. Failures are
 * logged and rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Services.Credentials;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages;
using MassTransit;
using Microsoft.Extensions.Logging;
using Image = Ixdalin.MessageBroker.Contracts.Payloads.Image;

namespace Ixdalin.Access.Api.Consumers
{
    public class CredentialHolderImageRequestConsumer : IConsumer<ICredentialHolderImageRequest>
    {
        private readonly ILogger<CredentialHolderImageRequestConsumer> _logger;
        private readonly ICredentialHolderService _credentialHolderService;

        public CredentialHolderImageRequestConsumer(ILogger<CredentialHolderImageRequestConsumer> logger,
            ICredentialHolderService credentialHolderService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _credentialHolderService = credentialHolderService ??
                                       throw new ArgumentNullException(nameof(credentialHolderService));
        }

        public async Task Consume(ConsumeContext<ICredentialHolderImageRequest> context)
        {
            // A null message is dropped without a response.
            if (context?.Message is null)
            {
                return;
            }

            // HandleRequestAsync never returns null: it answers or throws, and a throw reaches the
            // requester as a fault.
            var response = await HandleRequestAsync(context.Message);

            if (response != null)
            {
                await context.RespondAsync(response);
            }
        }

        private async Task<CredentialHolderImageResponse> HandleRequestAsync(ICredentialHolderImageRequest request)
        {
            try
            {
                // The keys of GrantedDivisions form the division list; a missing user context or
                // division set yields an empty list rather than null.
                var divisionIds = request.UserContext?.GrantedDivisions?.Select(x => x.Key).ToList()
                                  ?? new System.Collections.Generic.List<string>();

                var credentialHolderPhoto =
                    await _credentialHolderService.GetPhotoAsync(request.CredentialHolderId, divisionIds);

                if (credentialHolderPhoto == null)
                {
                    // A missing photo produces a response with a null image.
                    return new CredentialHolderImageResponse(null);
                }

                // The photo arrives and leaves as raw image bytes; without limits it is returned
                // untouched in its original format and type, else as a PNG.
                var imageData = ResizeImage(credentialHolderPhoto.Image, request.MaxWidth, request.MaxHeight);

                // ReferenceEquals tells the untouched array from a re-encoded one: the same array
                // keeps the stored ImageType, any new array is labelled "image/png".
                var image = new Image(ReferenceEquals(imageData, credentialHolderPhoto.Image) ? credentialHolderPhoto.ImageType : "image/png", imageData);

                return new CredentialHolderImageResponse(image);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, $"Failed to handle credential holder image request");
                throw;
            }
        }

        private static byte[] ResizeImage(byte[] imageData, int? maxWidth, int? maxHeight)
        {
            // A single limit is enough to force decoding and re-encoding.
            if (maxHeight is null && maxWidth is null)
            {
                return imageData;
            }

            // With at least one limit the result is always re-encoded as PNG, whatever the source
            // type.
            using (var stream = new MemoryStream(imageData))
            using (var resizedImage = new MemoryStream())
            {
                // The second argument asks GDI+ to apply any embedded color management data while
                // decoding.
                using var image = System.Drawing.Image.FromStream(stream, true);
                using var resized = ScaleImage(image, maxWidth, maxHeight);
                resized.Save(resizedImage, ImageFormat.Png);
                return resizedImage.ToArray();
            }
        }

        private static System.Drawing.Image ScaleImage(System.Drawing.Image image, int? maxWidth, int? maxHeight)
        {
            // A missing limit defaults to the image's own size; for a 400x200 image with only
            // maxWidth 100, the ratios become 0.25 and 1.0.
            maxWidth ??= image.Width;
            maxHeight ??= image.Height;

            var ratioX = (double) maxWidth.Value / image.Width;
            var ratioY = (double) maxHeight.Value / image.Height;
            // The smaller ratio fits both limits while keeping the aspect ratio: 400x200 with
            // limits 100 and 100 gives min(0.25, 0.5) = 0.25, so 100x50; limits larger than the
            // image give a ratio above 1 and enlarge it.
            var ratio = Math.Min(ratioX, ratioY);

            // The int cast truncates, so 333 * 0.3 = 99.9 becomes 99.
            var newWidth = (int) (image.Width * ratio);
            var newHeight = (int) (image.Height * ratio);

            // The new bitmap is returned to ResizeImage, whose using disposes it; only the
            // Graphics object is disposed here.
            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                // Drawing the whole source into the smaller rectangle does the scaling, using the
                // Graphics object's default interpolation settings.
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
                return newImage;
            }
        }

        private class CredentialHolderImageResponse : ICredentialHolderImageResponse
        {
            /// <summary>
            /// Image may be null, meaning no photo is available.
            /// </summary>
            public CredentialHolderImageResponse(Image image)
            {
                Image = image;
            }

            public Image Image { get; }
        }
    }
}
