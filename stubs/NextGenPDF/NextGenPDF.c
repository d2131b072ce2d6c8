/* Stand-in for NextGenPDF.dll, the native renderer that 013's PdfWrapper calls (it is not in the
 * codebase). A plain renderer: each page of the print queue (a PAGECODE record, 228, with its
 * three-character ID and instance) becomes a blank page showing its ID, as screen markup (SVG, or
 * XAML), as a PDF page, or on paper (Print renders nothing); an indexes filter keeps the pages of
 * those numbers (from 1). ExpandBuffer hands the buffer back as it is. Buffers handed out are malloc'ed; the caller frees them (Marshal.FreeHGlobal).
 * NextGenPDF.csproj builds it with gcc into NextGenPDF.dll beside BRINEMEX.dll. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

#define PAGECODE 228
#define ENDOFPAGE 239
#define MAXPAGES 512

typedef struct { char id[4]; int instance; } page_t;

/* The reader's rule: the pages start at the first PAGECODE followed by a three-character ID of
 * letters and digits (the header before it holds binary values, such as the date, that may hold a
 * PAGECODE byte); later pages follow an ENDOFPAGE. */
static int read_pages(const unsigned char *pq, int len, page_t *pages)
{
    int n = 0, i;
    for (i = 0; i + 4 < len && n < MAXPAGES; i++)
        if (pq[i] == PAGECODE && (n > 0 ? pq[i - 1] == ENDOFPAGE
                                        : isalnum(pq[i + 1]) && isalnum(pq[i + 2]) && isalnum(pq[i + 3]))) {
            memcpy(pages[n].id, pq + i + 1, 3);
            pages[n].id[3] = 0;
            pages[n].instance = pq[i + 4];
            n++;
            i += 4;
        }
    return n;
}

static int filter_pages(page_t *pages, int n, const int *filter, int filterLen)
{
    int i, j, kept = 0;
    if (filter == NULL || filterLen <= 0) return n;
    for (i = 0; i < n; i++)
        for (j = 0; j < filterLen; j++)
            if (filter[j] == i + 1) { pages[kept++] = pages[i]; break; }
    return kept;
}

static char *dup_text(const char *text, int *len)
{
    *len = (int)strlen(text);
    char *out = malloc(*len + 1);
    memcpy(out, text, *len + 1);
    return out;
}

/* Form information (one <F> per page) and the page markup, one page after the other. */
static void render_screen(const page_t *pages, int n, int xaml, int year,
                          void **formInfo, int *formInfoLen, void **markup, int *markupLen)
{
    size_t size = 64 + (size_t)n * 256;
    char *info = malloc(size), *pagesText = malloc(size);
    int i, a = 0, b = 0;
    a += snprintf(info + a, size - a, "<R>");
    for (i = 0; i < n; i++) {
        a += snprintf(info + a, size - a, "<F pid=\"%s\" pn=\"%d\" pi=\"%d\" o=\"P\" ft=\"AnyForm\"><N>%s</N></F>",
                      pages[i].id, i + 1, pages[i].instance, pages[i].id);
        b += snprintf(pagesText + b, size - b, xaml
                      ? "<Canvas Width=\"612\" Height=\"792\"><TextBlock Canvas.Left=\"36\" Canvas.Top=\"36\" Text=\"%s %d\"/></Canvas>"
                      : "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"612\" height=\"792\"><text x=\"36\" y=\"48\">%s %d</text></svg>",
                      pages[i].id, year);
    }
    snprintf(info + a, size - a, "</R>");
    *formInfo = dup_text(info, formInfoLen);
    *markup = dup_text(pagesText, markupLen);
    free(info);
    free(pagesText);
}

/* A PDF of one page per print-queue page, each showing the page ID and the tax year. */
static char *render_pdf(const page_t *pages, int n, int year, int *len)
{
    size_t size = 512 + (size_t)n * 512;
    char *pdf = malloc(size);
    long *offsets = malloc(sizeof(long) * (3 + 2 * n));
    int pos = 0, obj = 0, i;
    pos += snprintf(pdf + pos, size - pos, "%%PDF-1.4\n");
    offsets[obj++] = pos;
    pos += snprintf(pdf + pos, size - pos, "1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n");
    offsets[obj++] = pos;
    pos += snprintf(pdf + pos, size - pos, "2 0 obj << /Type /Pages /Count %d /Kids [", n);
    for (i = 0; i < n; i++) pos += snprintf(pdf + pos, size - pos, " %d 0 R", 4 + 2 * i);
    pos += snprintf(pdf + pos, size - pos, " ] >> endobj\n");
    offsets[obj++] = pos;
    pos += snprintf(pdf + pos, size - pos, "3 0 obj << /Type /Font /Subtype /Type1 /BaseFont /Helvetica >> endobj\n");
    for (i = 0; i < n; i++) {
        char text[64];
        int textLen = snprintf(text, sizeof text, "BT /F1 14 Tf 36 750 Td (%s %d) Tj ET", pages[i].id, year);
        offsets[obj++] = pos;
        pos += snprintf(pdf + pos, size - pos, "%d 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] "
                        "/Resources << /Font << /F1 3 0 R >> >> /Contents %d 0 R >> endobj\n", 4 + 2 * i, 5 + 2 * i);
        offsets[obj++] = pos;
        pos += snprintf(pdf + pos, size - pos, "%d 0 obj << /Length %d >> stream\n%s\nendstream endobj\n", 5 + 2 * i, textLen, text);
    }
    int xref = pos;
    pos += snprintf(pdf + pos, size - pos, "xref\n0 %d\n0000000000 65535 f \n", obj + 1);
    for (i = 0; i < obj; i++) pos += snprintf(pdf + pos, size - pos, "%010ld 00000 n \n", offsets[i]);
    pos += snprintf(pdf + pos, size - pos, "trailer << /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n", obj + 1, xref);
    free(offsets);
    *len = pos;
    return pdf;
}

int Print(const char *printerName, const unsigned char *printQueue, int printQueueLen, const unsigned char *fedBarCode,
          int fedBarCodeLen, const char *paragraphBuffer, const int *indexesFilter, int indexesFilterLen, int nTaxYear,
          int iTxMode, int language, const char *resourcePath)
{
    return 0;
}

int GetPDF(const unsigned char *printQueue, int printQueueLen, const unsigned char *fedBarCode, int fedBarCodeLen,
           const char *paragraphBuffer, const int *indexesFilter, int indexesFilterLen, char **formMap, int formMapLen,
           unsigned char bFederal, unsigned char bQuebec, unsigned char bAlberta, unsigned char bClientCopy,
           unsigned char bCO17, unsigned char bCO17Annex, unsigned char bEfile, unsigned char bSnapshotFederal,
           unsigned char bSnapshotQuebec, unsigned char bOnline, unsigned char bShowColors, unsigned char bQuebecProduction,
           unsigned char bDemoWatermark, unsigned char bIsOnvio, int nTaxYear, int iTxMode, int language, int productId,
           const char *resourcePath, const char *efileAgentQ, const char *password, void **pdfBuffer, int *pdfBufferLen)
{
    page_t pages[MAXPAGES];
    int n = filter_pages(pages, read_pages(printQueue, printQueueLen, pages), indexesFilter, indexesFilterLen);
    *pdfBuffer = render_pdf(pages, n, nTaxYear, pdfBufferLen);
    return 0;
}

int WritePDF_DTMaxHRB(const char *pdfFilePath, const char *formList, unsigned char bOverrideExisting,
                      const unsigned char *printQueue, int printQueueLen, const unsigned char *fedBarCode, int fedBarCodeLen,
                      const char *paragraphBuffer, unsigned char bShowColors, unsigned char bQuebecProduction,
                      unsigned char bDemoWatermark, int nTaxYear, int iTxMode, int language, const char *efileAgentQ,
                      const char *resourcePath)
{
    page_t pages[MAXPAGES];
    FILE *file;
    int len, n = read_pages(printQueue, printQueueLen, pages);
    if (!bOverrideExisting && (file = fopen(pdfFilePath, "rb")) != NULL) { fclose(file); return 5; }
    if ((file = fopen(pdfFilePath, "wb")) == NULL) return 2;
    char *pdf = render_pdf(pages, n, nTaxYear, &len);
    fwrite(pdf, 1, len, file);
    fclose(file);
    free(pdf);
    return 0;
}

int GetSVGPages(const unsigned char *printQueue, int printQueueLen, const unsigned char *fedBarCode, int fedBarCodeLen,
                const char *paragraphBuffer, const int *indexesFilter, int indexesFilterLen, unsigned char bGenerateXAML,
                unsigned char bOnline, unsigned char bShowColors, unsigned char bQuebecProduction, unsigned char bDemoWatermark,
                unsigned char bEmbeddedImage, unsigned char bIsOnvio, unsigned char bEmptyMarkupPrint,
                unsigned char bEmptyMarkupScreen, int nTaxYear, int iTxMode, int language, const char *resourcePath,
                const char *svgImageWebPath, const char *efileAgentQ, void **pageFormInfo, int *pageFormInfoLen,
                void **svgBuffer, int *svgBufferLen, const char *letterFileName_E, const char *letterFileName_F)
{
    page_t pages[MAXPAGES];
    int n = filter_pages(pages, read_pages(printQueue, printQueueLen, pages), indexesFilter, indexesFilterLen);
    render_screen(pages, n, bGenerateXAML, nTaxYear, pageFormInfo, pageFormInfoLen, svgBuffer, svgBufferLen);
    return 0;
}

int GetBlankForm(const char *formId, unsigned char bQuebecDest, unsigned char bEmbeddedImage, int nTaxYear, int iTxMode,
                 int language, const char *resourcePath, const char *svgImageWebPath, void **pageFormInfo,
                 int *pageFormInfoLen, void **svgBuffer, int *svgBufferLen)
{
    page_t page;
    snprintf(page.id, sizeof page.id, "%s", formId);
    page.instance = 0;
    render_screen(&page, 1, 0, nTaxYear, pageFormInfo, pageFormInfoLen, svgBuffer, svgBufferLen);
    return 0;
}

int ExpandBuffer(const char *inputBuffer, const char *paragraphBuffer, int nTaxYear, int iTxMode, int language,
                 const char *resourcePath, void **outputBuffer, int *outputBufferLen)
{
    *outputBuffer = dup_text(inputBuffer, outputBufferLen);
    return 0;
}

int StatusCheckNative(void)
{
    return 0;
}
