// Stand-in for the native CadShotVision.Engine.dll (outside code no registry serves). Quaneren.Vision
// reaches it through [DllImport("CadShotVision.Engine.dll")] for UndistortImage, CalibrateCamera and
// FindPerimeter (cdecl, narrow strings). The work is handed on to OpenCV through the C functions that
// OpenCvSharp's native runtime (libOpenCvSharpExtern.so, loaded from this library's own folder)
// exports. Result codes are the engine's as Quaneren.Vision's CalibrationScreenBase lists them:
// 0 success, -1 read error, -2 no circles, -3 calculation error, -4 write error, -5 negative circles
// per row or column, -6 no location markers found.
#include <dlfcn.h>
#include <cstdio>
#include <string>

namespace
{
    const int Success = 0;
    const int ReadError = -1;
    const int CalculationError = -3;
    const int WriteError = -4;
    const int NegativeCirclesPerRowOrColumn = -5;

    struct Size { int width; int height; };
    struct Scalar { double v0, v1, v2, v3; };

    // OpenCvSharpExtern functions return 0 when no C++ exception occurred.
    typedef int (*ImRead)(const char*, int, void**);
    typedef int (*ImWrite)(const char*, void*, int*, int, int*);
    typedef int (*MatNew)(void**);
    typedef int (*MatDelete)(void*);
    typedef int (*MatEmpty)(void*, int*);
    typedef int (*MatSize)(void*, Size*);
    typedef int (*ArrayNew)(void*, void**);
    typedef int (*ArrayDelete)(void*);
    typedef int (*StorageNew)(const char*, int, const char*, void**);
    typedef int (*StorageIsOpened)(void*, int*);
    typedef int (*StorageIndexer)(void*, const char*, void**);
    typedef int (*NodeReadMat)(void*, void*, void*);
    typedef int (*NodeReadSize)(void*, Size*);
    typedef int (*NodeEmpty)(void*, int*);
    typedef int (*Undistort)(void*, void*, void*, void*, void*);
    typedef int (*WarpPerspective)(void*, void*, void*, Size, int, int, Scalar);

    struct OpenCv
    {
        ImRead imread; ImWrite imwrite;
        MatNew matNew; MatDelete matDelete; MatEmpty matEmpty; MatSize matSize;
        ArrayNew inputNew; ArrayDelete inputDelete; ArrayNew outputNew; ArrayDelete outputDelete;
        StorageNew storageNew; ArrayDelete storageDelete; StorageIsOpened storageIsOpened; StorageIndexer storageIndexer;
        NodeReadMat nodeReadMat; NodeReadSize nodeReadSize; NodeEmpty nodeEmpty; ArrayDelete nodeDelete;
        Undistort undistort; WarpPerspective warpPerspective;
        bool loaded;
    };

    template <typename T> bool Bind(void* library, const char* name, T& function)
    {
        function = reinterpret_cast<T>(dlsym(library, name));
        return function != nullptr;
    }

    // Opens libOpenCvSharpExtern.so from the folder this library was loaded from.
    const OpenCv& LoadOpenCv()
    {
        static OpenCv cv = {};
        static bool tried = false;
        if (tried)
            return cv;
        tried = true;

        Dl_info info;
        if (!dladdr(reinterpret_cast<void*>(&LoadOpenCv), &info) || info.dli_fname == nullptr)
            return cv;
        std::string folder(info.dli_fname);
        folder = folder.substr(0, folder.find_last_of('/') + 1);
        void* library = dlopen((folder + "libOpenCvSharpExtern.so").c_str(), RTLD_NOW | RTLD_GLOBAL);
        if (library == nullptr)
            library = dlopen("libOpenCvSharpExtern.so", RTLD_NOW | RTLD_GLOBAL);
        if (library == nullptr)
            return cv;

        cv.loaded = Bind(library, "imgcodecs_imread", cv.imread)
            && Bind(library, "imgcodecs_imwrite", cv.imwrite)
            && Bind(library, "core_Mat_new1", cv.matNew)
            && Bind(library, "core_Mat_delete", cv.matDelete)
            && Bind(library, "core_Mat_empty", cv.matEmpty)
            && Bind(library, "core_Mat_size", cv.matSize)
            && Bind(library, "core_InputArray_new_byMat", cv.inputNew)
            && Bind(library, "core_InputArray_delete", cv.inputDelete)
            && Bind(library, "core_OutputArray_new_byMat", cv.outputNew)
            && Bind(library, "core_OutputArray_delete", cv.outputDelete)
            && Bind(library, "core_FileStorage_new2", cv.storageNew)
            && Bind(library, "core_FileStorage_delete", cv.storageDelete)
            && Bind(library, "core_FileStorage_isOpened", cv.storageIsOpened)
            && Bind(library, "core_FileStorage_indexer", cv.storageIndexer)
            && Bind(library, "core_FileNode_read_Mat", cv.nodeReadMat)
            && Bind(library, "core_FileNode_read_Size2i", cv.nodeReadSize)
            && Bind(library, "core_FileNode_empty", cv.nodeEmpty)
            && Bind(library, "core_FileNode_delete", cv.nodeDelete)
            && Bind(library, "calib3d_undistort", cv.undistort)
            && Bind(library, "imgproc_warpPerspective_MisInputArray", cv.warpPerspective);
        return cv;
    }

    // A cv::Mat owned here, freed on scope exit.
    struct Mat
    {
        const OpenCv& cv;
        void* ptr = nullptr;
        explicit Mat(const OpenCv& openCv) : cv(openCv) {}
        ~Mat() { if (ptr != nullptr) cv.matDelete(ptr); }
        bool Create() { return cv.matNew(&ptr) == 0; }
        bool Empty() const
        {
            int empty = 1;
            return ptr == nullptr || cv.matEmpty(ptr, &empty) != 0 || empty != 0;
        }
    };

    struct InputArray
    {
        const OpenCv& cv;
        void* ptr = nullptr;
        InputArray(const OpenCv& openCv, const Mat& mat) : cv(openCv) { cv.inputNew(mat.ptr, &ptr); }
        ~InputArray() { if (ptr != nullptr) cv.inputDelete(ptr); }
    };

    struct OutputArray
    {
        const OpenCv& cv;
        void* ptr = nullptr;
        OutputArray(const OpenCv& openCv, const Mat& mat) : cv(openCv) { cv.outputNew(mat.ptr, &ptr); }
        ~OutputArray() { if (ptr != nullptr) cv.outputDelete(ptr); }
    };

    struct FileStorage
    {
        const OpenCv& cv;
        void* ptr = nullptr;
        FileStorage(const OpenCv& openCv, const char* fileName) : cv(openCv)
        {
            const int Read = 0;
            cv.storageNew(fileName, Read, "", &ptr);
        }
        ~FileStorage() { if (ptr != nullptr) cv.storageDelete(ptr); }
        bool IsOpened() const
        {
            int opened = 0;
            return ptr != nullptr && cv.storageIsOpened(ptr, &opened) == 0 && opened != 0;
        }

        // Reads the named matrix; false when the entry is missing or empty.
        bool ReadMat(const char* name, Mat& mat) const
        {
            void* node = nullptr;
            if (cv.storageIndexer(ptr, name, &node) != 0 || node == nullptr)
                return false;
            int empty = 1;
            bool read = cv.nodeEmpty(node, &empty) == 0 && empty == 0
                && mat.Create() && cv.nodeReadMat(node, mat.ptr, nullptr) == 0 && !mat.Empty();
            cv.nodeDelete(node);
            return read;
        }

        bool ReadSize(const char* name, Size& size) const
        {
            void* node = nullptr;
            if (cv.storageIndexer(ptr, name, &node) != 0 || node == nullptr)
                return false;
            int empty = 1;
            bool read = cv.nodeEmpty(node, &empty) == 0 && empty == 0 && cv.nodeReadSize(node, &size) == 0;
            cv.nodeDelete(node);
            return read && size.width > 0 && size.height > 0;
        }
    };
}

extern "C"
{
    // Undistorts the photo with the calibration's camera matrix and distortion coefficients, then
    // deskews it with deskew_matrix into deskewed_image_size, and writes the result as outputFileName.
    int UndistortImage(const char* calibrationFileName, const char* inputFileName, const char* outputFileName)
    {
        const OpenCv& cv = LoadOpenCv();
        if (!cv.loaded || calibrationFileName == nullptr || inputFileName == nullptr || outputFileName == nullptr)
            return ReadError;

        const int ImreadColor = 1;
        Mat image(cv);
        if (cv.imread(inputFileName, ImreadColor, &image.ptr) != 0 || image.Empty())
            return ReadError;

        FileStorage calibration(cv, calibrationFileName);
        if (!calibration.IsOpened())
            return ReadError;
        Mat cameraMatrix(cv), distortion(cv), deskew(cv);
        Size deskewedSize = {};
        if (!calibration.ReadMat("camera_matrix", cameraMatrix)
            || !calibration.ReadMat("distortion_coefficients", distortion)
            || !calibration.ReadMat("deskew_matrix", deskew)
            || !calibration.ReadSize("deskewed_image_size", deskewedSize))
            return ReadError;

        Mat undistorted(cv), deskewed(cv);
        if (!undistorted.Create() || !deskewed.Create())
            return CalculationError;
        {
            InputArray source(cv, image), camera(cv, cameraMatrix), coefficients(cv, distortion);
            OutputArray destination(cv, undistorted);
            if (cv.undistort(source.ptr, destination.ptr, camera.ptr, coefficients.ptr, nullptr) != 0)
                return CalculationError;
        }
        {
            const int InterLinear = 1;
            const int BorderConstant = 0;
            InputArray source(cv, undistorted), matrix(cv, deskew);
            OutputArray destination(cv, deskewed);
            if (cv.warpPerspective(source.ptr, destination.ptr, matrix.ptr, deskewedSize, InterLinear, BorderConstant, Scalar{}) != 0)
                return CalculationError;
        }

        int written = 0;
        if (cv.imwrite(outputFileName, deskewed.ptr, nullptr, 0, &written) != 0 || written == 0)
            return WriteError;
        return Success;
    }
}

extern "C"
{
    // Camera calibration from a photo of the circle mat is not done by this stand-in: it checks its
    // input as the engine does and reports that no circles were found.
    int CalibrateCamera(int circlesPerRow, int circlesPerColumn, double calibrationMatWidth, double calibrationMatHeight,
        bool invertImage, const char* calibrationImageFileName, const char* calibrationDataFileName,
        double desiredPixelsPerInch, int deviceIndex, double* tableLocations)
    {
        const int NoCircles = -2;
        if (circlesPerRow <= 0 || circlesPerColumn <= 0)
            return NegativeCirclesPerRowOrColumn;
        const OpenCv& cv = LoadOpenCv();
        if (!cv.loaded || calibrationImageFileName == nullptr || calibrationDataFileName == nullptr)
            return ReadError;
        const int ImreadColor = 1;
        Mat image(cv);
        if (cv.imread(calibrationImageFileName, ImreadColor, &image.ptr) != 0 || image.Empty())
            return ReadError;
        return NoCircles;
    }
}

extern "C"
{
    // Outline finding is not done by this stand-in. It checks its input as the engine does (1 invalid
    // arguments, 2 the photo cannot be read, 8 the output cannot be written) and writes the centre
    // file (center.xml in outputFolder) with the resolution and each pattern mark in inches from the
    // photo's lower left corner; it finds no outlines, so it writes no outputFileName_N.psxml files.
    int FindPerimeter(const char* jpgPath, const char* outputFolder, const char* outputFileName, double pixelsPerInch,
        int sensitivity, double notchWidth, double notchHeight, double minPointDist, double minFeatureLen,
        double backgroundPosX, double backgroundPosY, int patternCount, double* patternCoords, int holeCount,
        double* holeCoords)
    {
        const int InvalidArguments = 1;
        const int FileReadError = 2;
        const int FileWriteError = 8;
        if (jpgPath == nullptr || outputFolder == nullptr || outputFileName == nullptr || pixelsPerInch <= 0
            || patternCount < 0 || holeCount < 0 || (patternCount > 0 && patternCoords == nullptr)
            || (holeCount > 0 && holeCoords == nullptr))
            return InvalidArguments;

        const OpenCv& cv = LoadOpenCv();
        const int ImreadColor = 1;
        Mat image(cv);
        Size size = {};
        if (!cv.loaded || cv.imread(jpgPath, ImreadColor, &image.ptr) != 0 || image.Empty() || cv.matSize(image.ptr, &size) != 0)
            return FileReadError;

        // The folder comes with a Windows separator appended.
        std::string folder(outputFolder);
        while (!folder.empty() && (folder.back() == '\\' || folder.back() == '/'))
            folder.pop_back();
        FILE* center = std::fopen((folder + "/center.xml").c_str(), "w");
        if (center == nullptr)
            return FileWriteError;
        std::fprintf(center, "<center>\n  <ppi>%.17g</ppi>\n", pixelsPerInch);
        for (int i = 0; i < patternCount; i++)
            std::fprintf(center, "  <pattern>\n    <x>%.17g</x>\n    <y>%.17g</y>\n  </pattern>\n",
                patternCoords[2 * i] / pixelsPerInch, (size.height - patternCoords[2 * i + 1]) / pixelsPerInch);
        std::fprintf(center, "</center>\n");
        return std::fclose(center) == 0 ? Success : FileWriteError;
    }
}
