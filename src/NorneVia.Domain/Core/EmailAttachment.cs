/*
 * Carries one e-mail attachment: file name, raw bytes and MIME type.
 */
namespace NorneVia.Core;

public sealed record EmailAttachment(string FileName, byte[] Content, string MimeType);
