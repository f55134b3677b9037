/*
 * Requests credential holder photos over the bus as a user granted DIV-A. The tests check that an
 * unscaled photo comes back byte for byte and that a holder outside the division gives no image.
 * They also check the size and format of scaled photos, and that a scaling failure comes back as a
 * fault.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages;
using Xunit;

namespace Ixdalin.Access.Api.Tests
{
    [Collection("bus")]
    public class CredentialHolderImageJobTests
    {
        private readonly BusFixture _bus;

        public CredentialHolderImageJobTests(BusFixture bus)
        {
            _bus = bus;
        }

        private Task<ICredentialHolderImageResponse> ImageAsync(string holderId, int? maxWidth, int? maxHeight) =>
            _bus.RequestAsync<ICredentialHolderImageRequest, ICredentialHolderImageResponse>(
                new { CredentialHolderId = holderId, UserContext = BusFixture.User("DIV-A"), MaxWidth = maxWidth, MaxHeight = maxHeight });

        [Fact]
        public async Task WithoutLimits_TheStoredPhotoComesBackUnchanged_AndNoneOutsideTheDivisions()
        {
            // Takes the first photo in the data file as CH-1's stored photo.
            var stored = AceData.Load(Path.Combine(AppContext.BaseDirectory, "ace-data.json")).CredentialHolderPhotos[0].Image;

            var response = await ImageAsync("CH-1", null, null);
            var otherDivision = await ImageAsync("CH-2", null, null);

            Assert.Equal(stored, response.Image.Data);
            // CH-2 lies outside DIV-A, so the reply carries a null Image rather than a fault.
            Assert.Null(otherDivision.Image);
        }

        /// <summary>
        /// Both cases imply a 4:3 landscape photo with the width as the limiting side. With a 200
        /// by 200 limit, the width of 200 binds and the height becomes 200 × 3/4 = 150. With only a
        /// width of 100, the height becomes 75.
        /// </summary>
        [Theory]
        [InlineData(200, 200, 200, 150)]
        [InlineData(100, null, 100, 75)]
        public async Task WithLimits_ThePhotoIsScaledToFitKeepingItsAspectRatio_AsPng(int? maxWidth, int? maxHeight, int width, int height)
        {
            var response = await ImageAsync("CH-1", maxWidth, maxHeight);

            using var image = System.Drawing.Image.FromStream(new MemoryStream(response.Image.Data));
            // Any scaled result must be PNG, whatever type was stored.
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
            Assert.Equal((width, height), (image.Width, image.Height));
        }

        [Fact]
        public async Task APhotoThatCannotBeScaled_ReachesTheRequesterAsAFault_NotAsNoPhoto()
        {
            // A width limit of 1 is expected to fail while scaling. The failure must reach
            // GetResponse as RequestFaultException, not as a reply whose Image is null.
            await Assert.ThrowsAsync<MassTransit.RequestFaultException>(() => ImageAsync("CH-1", 1, null));
        }
    }
}
