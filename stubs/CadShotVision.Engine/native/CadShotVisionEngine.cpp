// Stand-in for the native CadShotVision.Engine.dll (outside code no registry serves). Quaneren.Vision
// reaches it through [DllImport("CadShotVision.Engine.dll")] for UndistortImage, CalibrateCamera and
// FindPerimeter (cdecl, narrow strings). The work is handed on to OpenCV through the C functions that
// OpenCvSharp's native runtime (libOpenCvSharpExtern.so, loaded from this library's own folder)
// exports. Result codes are the engine's as Quaneren.Vision's CalibrationScreenBase lists them:
// 0 success, -1 read error, -2 no circles, -3 calculation error, -4 write error, -5 negative circles
// per row or column, -6 no location markers found.
#include <dlfcn.h>
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <string>
#include <vector>

namespace
{
    const int Success = 0;
    const int ReadError = -1;
    const int NoCircles = -2;
    const int CalculationError = -3;
    const int WriteError = -4;
    const int NegativeCirclesPerRowOrColumn = -5;
    const int NoLocationMarkersFound = -6;

    // OpenCV matrix types.
    const int Cv8UC1 = 0;
    const int Cv64FC1 = 6;
    const int Cv32FC2 = 13;
    const int Cv64FC2 = 14;
    const int Cv32FC3 = 21;

    struct Size { int width; int height; };
    struct Scalar { double v0, v1, v2, v3; };
    struct Point { int x; int y; };
    struct Point2f { float x; float y; };
    struct Vec4i { int v[4]; };
    struct TermCriteria { int type; int maxCount; double epsilon; };

    // cv::aruco::DetectorParameters and RefineParameters as the runtime takes them.
    struct DetectorParameters
    {
        int adaptiveThreshWinSizeMin = 3, adaptiveThreshWinSizeMax = 23, adaptiveThreshWinSizeStep = 10;
        double adaptiveThreshConstant = 7, minMarkerPerimeterRate = 0.03, maxMarkerPerimeterRate = 4,
            polygonalApproxAccuracyRate = 0.03, minCornerDistanceRate = 0.05;
        int minDistanceToBorder = 3;
        double minMarkerDistanceRate = 0.05;
        float minGroupDistance = 0.21f;
        int cornerRefinementMethod = 0, cornerRefinementWinSize = 5;
        float relativeCornerRefinmentWinSize = 0.3f;
        int cornerRefinementMaxIterations = 30;
        double cornerRefinementMinAccuracy = 0.1;
        int markerBorderBits = 1, perspectiveRemovePixelPerCell = 4;
        double perspectiveRemoveIgnoredMarginPerCell = 0.13, maxErroneousBitsInBorderRate = 0.35, minOtsuStdDev = 5,
            errorCorrectionRate = 0.6;
        float aprilTagQuadDecimate = 0, aprilTagQuadSigma = 0;
        int aprilTagMinClusterPixels = 5, aprilTagMaxNmaxima = 10;
        float aprilTagCriticalRad = 0.17453292f, aprilTagMaxLineFitMse = 10;
        int aprilTagMinWhiteBlackDiff = 5, aprilTagDeglitch = 0;
        unsigned char detectInvertedMarker = 0, useAruco3Detection = 0;
        int minSideLengthCanonicalImg = 32;
        float minMarkerLengthRatioOriginalImg = 0;
    };
    struct RefineParameters { float minRepDistance = 10, errorCorrectionRate = 3; unsigned char checkAllOrders = 1; };

    // OpenCvSharpExtern functions return 0 when no C++ exception occurred.
    typedef int (*ImRead)(const char*, int, void**);
    typedef int (*ImWrite)(const char*, void*, int*, int, int*);
    typedef int (*MatNew)(void**);
    typedef int (*MatNew2)(int, int, int, void**);
    typedef int (*MatDelete)(void*);
    typedef int (*MatEmpty)(void*, int*);
    typedef int (*MatSize)(void*, Size*);
    typedef int (*MatData)(void*, unsigned char**);
    typedef int (*ArrayNew)(void*, void**);
    typedef int (*ArrayDelete)(void*);
    typedef int (*StorageNew)(const char*, int, const char*, void**);
    typedef int (*StorageIsOpened)(void*, int*);
    typedef int (*StorageIndexer)(void*, const char*, void**);
    typedef int (*StorageWriteMat)(void*, const char*, void*);
    typedef int (*StorageShiftString)(void*, const char*);
    typedef int (*StorageShiftSize)(void*, Size);
    typedef int (*NodeReadMat)(void*, void*, void*);
    typedef int (*NodeReadSize)(void*, Size*);
    typedef int (*NodeEmpty)(void*, int*);
    typedef int (*Undistort)(void*, void*, void*, void*, void*);
    typedef int (*WarpPerspective)(void*, void*, void*, Size, int, int, Scalar);
    typedef int (*CvtColor)(void*, void*, int, int);
    typedef int (*Threshold)(void*, void*, double, double, int, double*);
    typedef int (*Bitwise)(void*, void*, void*, void*);
    typedef int (*BitwiseNot)(void*, void*, void*);
    typedef int (*FindContours)(void*, void*, void*, int, int, Point);
    typedef int (*ApproxPolyDP)(const Point*, int, void*, double, int);
    typedef int (*PointPolygonTest)(const Point*, int, Point2f, int, double*);
    typedef int (*ConvexHull)(const Point*, int, void*, int);
    typedef int (*ConvexityDefects)(const Point*, int, const int*, int, void*);
    typedef int (*Polylines)(void*, const Point* const*, const int*, int, int, Scalar, int, int, int);
    typedef int (*Resize)(void*, void*, Size, double, double, int);
    typedef int (*FindCirclesGrid)(void*, Size, void*, int, void*, int*);
    typedef int (*CalibrateCameraFunction)(void**, int, void**, int, Size, void*, void*, void*, void*, int, TermCriteria, double*);
    typedef int (*UndistortPoints)(void*, void*, void*, void*, void*, void*);
    typedef int (*FindHomography)(void*, void*, int, double, void*, int, double, void**);
    typedef int (*PerspectiveTransform)(void*, void*, void*);
    typedef int (*EstimateAffine)(void*, void*, void*, int, double, unsigned long long, double, unsigned long long, void**);
    typedef int (*PredefinedDictionary)(int, void**);
    typedef int (*DetectorNew)(void*, DetectorParameters*, RefineParameters*, void**);
    typedef int (*DetectMarkers)(void*, void*, void*, void*, void*);
    typedef void* (*VectorNew)();
    typedef void (*VectorDelete)(void*);
    typedef size_t (*VectorSize)(void*);
    typedef void* (*VectorPointer)(void*);
    typedef void (*VectorSizes)(void*, size_t*);
    typedef void (*VectorCopy)(void*, void**);

    struct OpenCv
    {
        ImRead imread; ImWrite imwrite;
        MatNew matNew; MatNew2 matNew2; MatDelete matDelete; MatEmpty matEmpty; MatSize matSize; MatData matData;
        ArrayNew inputNew; ArrayDelete inputDelete; ArrayNew outputNew; ArrayDelete outputDelete;
        StorageNew storageNew; ArrayDelete storageDelete; StorageIsOpened storageIsOpened; StorageIndexer storageIndexer;
        StorageWriteMat storageWriteMat; StorageShiftString storageShiftString; StorageShiftSize storageShiftSize;
        NodeReadMat nodeReadMat; NodeReadSize nodeReadSize; NodeEmpty nodeEmpty; ArrayDelete nodeDelete;
        Undistort undistort; WarpPerspective warpPerspective;
        CvtColor cvtColor; Threshold threshold; Bitwise bitwiseOr; BitwiseNot bitwiseNot;
        FindContours findContours; ApproxPolyDP approxPolyDP; PointPolygonTest pointPolygonTest;
        ConvexHull convexHull; ConvexityDefects convexityDefects; Polylines polylines; Resize resize;
        FindCirclesGrid findCirclesGrid; CalibrateCameraFunction calibrateCamera; UndistortPoints undistortPoints;
        FindHomography findHomography; PerspectiveTransform perspectiveTransform; EstimateAffine estimateAffine;
        PredefinedDictionary dictionaryNew; ArrayDelete dictionaryDelete; DetectorNew detectorNew;
        ArrayDelete detectorDelete; DetectMarkers detectMarkers;
        VectorNew contoursNew; VectorDelete contoursDelete; VectorSize contoursSize; VectorSizes contoursSizes; VectorCopy contoursCopy;
        VectorNew cornersNew; VectorDelete cornersDelete; VectorSize cornersSize; VectorSizes cornersSizes; VectorCopy cornersCopy;
        VectorNew vec4iNew; VectorDelete vec4iDelete; VectorSize vec4iSize; VectorPointer vec4iPointer;
        VectorNew pointsNew; VectorDelete pointsDelete; VectorSize pointsSize; VectorPointer pointsPointer;
        VectorNew intsNew; VectorDelete intsDelete; VectorSize intsSize; VectorPointer intsPointer;
        VectorNew matsNew; VectorDelete matsDelete;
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
            && Bind(library, "core_Mat_new2", cv.matNew2)
            && Bind(library, "core_Mat_delete", cv.matDelete)
            && Bind(library, "core_Mat_empty", cv.matEmpty)
            && Bind(library, "core_Mat_size", cv.matSize)
            && Bind(library, "core_Mat_data", cv.matData)
            && Bind(library, "core_InputArray_new_byMat", cv.inputNew)
            && Bind(library, "core_InputArray_delete", cv.inputDelete)
            && Bind(library, "core_OutputArray_new_byMat", cv.outputNew)
            && Bind(library, "core_OutputArray_delete", cv.outputDelete)
            && Bind(library, "core_FileStorage_new2", cv.storageNew)
            && Bind(library, "core_FileStorage_delete", cv.storageDelete)
            && Bind(library, "core_FileStorage_isOpened", cv.storageIsOpened)
            && Bind(library, "core_FileStorage_indexer", cv.storageIndexer)
            && Bind(library, "core_FileStorage_write_Mat", cv.storageWriteMat)
            && Bind(library, "core_FileStorage_shift_String", cv.storageShiftString)
            && Bind(library, "core_FileStorage_shift_Size2i", cv.storageShiftSize)
            && Bind(library, "core_FileNode_read_Mat", cv.nodeReadMat)
            && Bind(library, "core_FileNode_read_Size2i", cv.nodeReadSize)
            && Bind(library, "core_FileNode_empty", cv.nodeEmpty)
            && Bind(library, "core_FileNode_delete", cv.nodeDelete)
            && Bind(library, "calib3d_undistort", cv.undistort)
            && Bind(library, "imgproc_warpPerspective_MisInputArray", cv.warpPerspective)
            && Bind(library, "imgproc_cvtColor", cv.cvtColor)
            && Bind(library, "imgproc_threshold", cv.threshold)
            && Bind(library, "core_bitwise_or", cv.bitwiseOr)
            && Bind(library, "core_bitwise_not", cv.bitwiseNot)
            && Bind(library, "imgproc_findContours1_vector", cv.findContours)
            && Bind(library, "imgproc_approxPolyDP_Point", cv.approxPolyDP)
            && Bind(library, "imgproc_pointPolygonTest_Point", cv.pointPolygonTest)
            && Bind(library, "imgproc_convexHull_Point_ReturnsIndices", cv.convexHull)
            && Bind(library, "imgproc_convexityDefects_Point", cv.convexityDefects)
            && Bind(library, "imgproc_polylines_Mat", cv.polylines)
            && Bind(library, "imgproc_resize", cv.resize)
            && Bind(library, "calib3d_findCirclesGrid_InputArray", cv.findCirclesGrid)
            && Bind(library, "calib3d_calibrateCamera_InputArray", cv.calibrateCamera)
            && Bind(library, "calib3d_undistortPoints", cv.undistortPoints)
            && Bind(library, "calib3d_findHomography_InputArray", cv.findHomography)
            && Bind(library, "core_perspectiveTransform", cv.perspectiveTransform)
            && Bind(library, "calib3d_estimateAffine2D", cv.estimateAffine)
            && Bind(library, "aruco_getPredefinedDictionary", cv.dictionaryNew)
            && Bind(library, "aruco_Dictionary_delete", cv.dictionaryDelete)
            && Bind(library, "aruco_ArucoDetector_create", cv.detectorNew)
            && Bind(library, "aruco_ArucoDetector_delete", cv.detectorDelete)
            && Bind(library, "aruco_ArucoDetector_detectMarkers", cv.detectMarkers)
            && Bind(library, "vector_vector_Point_new1", cv.contoursNew)
            && Bind(library, "vector_vector_Point_delete", cv.contoursDelete)
            && Bind(library, "vector_vector_Point_getSize1", cv.contoursSize)
            && Bind(library, "vector_vector_Point_getSize2", cv.contoursSizes)
            && Bind(library, "vector_vector_Point_copy", cv.contoursCopy)
            && Bind(library, "vector_vector_Point2f_new1", cv.cornersNew)
            && Bind(library, "vector_vector_Point2f_delete", cv.cornersDelete)
            && Bind(library, "vector_vector_Point2f_getSize1", cv.cornersSize)
            && Bind(library, "vector_vector_Point2f_getSize2", cv.cornersSizes)
            && Bind(library, "vector_vector_Point2f_copy", cv.cornersCopy)
            && Bind(library, "vector_Vec4i_new1", cv.vec4iNew)
            && Bind(library, "vector_Vec4i_delete", cv.vec4iDelete)
            && Bind(library, "vector_Vec4i_getSize", cv.vec4iSize)
            && Bind(library, "vector_Vec4i_getPointer", cv.vec4iPointer)
            && Bind(library, "vector_Point2i_new1", cv.pointsNew)
            && Bind(library, "vector_Point2i_delete", cv.pointsDelete)
            && Bind(library, "vector_Point2i_getSize", cv.pointsSize)
            && Bind(library, "vector_Point2i_getPointer", cv.pointsPointer)
            && Bind(library, "vector_int32_new1", cv.intsNew)
            && Bind(library, "vector_int32_delete", cv.intsDelete)
            && Bind(library, "vector_int32_getSize", cv.intsSize)
            && Bind(library, "vector_int32_getPointer", cv.intsPointer)
            && Bind(library, "vector_Mat_new1", cv.matsNew)
            && Bind(library, "vector_Mat_delete", cv.matsDelete);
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
        bool Create(int rows, int cols, int type) { return cv.matNew2(rows, cols, type, &ptr) == 0; }
        bool Empty() const
        {
            int empty = 1;
            return ptr == nullptr || cv.matEmpty(ptr, &empty) != 0 || empty != 0;
        }
        // The elements of a continuous matrix.
        template <typename T> T* Data() const
        {
            unsigned char* data = nullptr;
            cv.matData(ptr, &data);
            return reinterpret_cast<T*>(data);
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

    // A std::vector made by the runtime, freed on scope exit.
    struct Vector
    {
        void* ptr;
        VectorDelete remove;
        Vector(VectorNew create, VectorDelete destroy) : ptr(create()), remove(destroy) {}
        ~Vector() { remove(ptr); }
    };

    struct FileStorage
    {
        const OpenCv& cv;
        void* ptr = nullptr;
        FileStorage(const OpenCv& openCv, const char* fileName, int mode = 0) : cv(openCv)
        {
            cv.storageNew(fileName, mode, "", &ptr);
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

    // Fills a new rows x cols matrix of doubles (or of the given type) from values.
    template <typename T> bool MakeMat(Mat& mat, int rows, int cols, int type, const std::vector<T>& values)
    {
        if (!mat.Create(rows, cols, type))
            return false;
        std::copy(values.begin(), values.end(), mat.Data<T>());
        return true;
    }

    // Points in the runtime's vector<Point> copied out (the runtime's pointer to an empty vector
    // throws, so that is not asked for).
    std::vector<Point> ReadPoints(const OpenCv& cv, const Vector& points)
    {
        size_t count = cv.pointsSize(points.ptr);
        if (count == 0)
            return std::vector<Point>();
        Point* first = static_cast<Point*>(cv.pointsPointer(points.ptr));
        return std::vector<Point>(first, first + count);
    }

    // Numbers are written with a point whatever the process locale.
    std::string Number(double value)
    {
        char text[64];
        std::snprintf(text, sizeof text, "%.6f", value);
        std::string number(text);
        std::replace(number.begin(), number.end(), ',', '.');
        return number;
    }

    double Distance(double x0, double y0, double x1, double y1) { return std::hypot(x1 - x0, y1 - y0); }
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

namespace
{
    // Centres of the location markers 0 to 3 (4x4 ArUco markers) in the photo, in that order; false
    // unless all four are found.
    bool FindLocationMarkers(const OpenCv& cv, const Mat& image, std::vector<Point2f>& centres)
    {
        const int Dictionary4X4With50 = 0;
        void* dictionary = nullptr;
        if (cv.dictionaryNew(Dictionary4X4With50, &dictionary) != 0)
            return false;
        DetectorParameters detectorParameters;
        RefineParameters refineParameters;
        void* detector = nullptr;
        bool created = cv.detectorNew(dictionary, &detectorParameters, &refineParameters, &detector) == 0;
        Vector corners(cv.cornersNew, cv.cornersDelete), rejected(cv.cornersNew, cv.cornersDelete), ids(cv.intsNew, cv.intsDelete);
        bool detected = false;
        if (created)
        {
            InputArray source(cv, image);
            detected = cv.detectMarkers(detector, source.ptr, corners.ptr, ids.ptr, rejected.ptr) == 0;
            cv.detectorDelete(detector);
        }
        cv.dictionaryDelete(dictionary);
        if (!detected)
            return false;

        // No markers found: the runtime's pointer to the empty ids would throw.
        size_t count = cv.cornersSize(corners.ptr);
        if (count == 0 || cv.intsSize(ids.ptr) == 0)
            return false;
        std::vector<size_t> sizes(count);
        std::vector<std::vector<Point2f>> markers(count);
        std::vector<void*> targets(count);
        if (count > 0)
            cv.cornersSizes(corners.ptr, sizes.data());
        for (size_t i = 0; i < count; i++)
        {
            markers[i].resize(sizes[i]);
            targets[i] = markers[i].data();
        }
        if (count > 0)
            cv.cornersCopy(corners.ptr, targets.data());
        const int* markerIds = static_cast<const int*>(cv.intsPointer(ids.ptr));

        centres.assign(4, Point2f{ NAN, NAN });
        for (size_t i = 0; i < count && i < cv.intsSize(ids.ptr); i++)
        {
            if (markerIds[i] < 0 || markerIds[i] > 3 || markers[i].empty())
                continue;
            Point2f centre = {};
            for (const Point2f& corner : markers[i])
            {
                centre.x += corner.x / markers[i].size();
                centre.y += corner.y / markers[i].size();
            }
            centres[markerIds[i]] = centre;
        }
        return std::none_of(centres.begin(), centres.end(), [](const Point2f& p) { return std::isnan(p.x); });
    }
}

extern "C"
{
    // Calibrates from one photo of the circle mat: finds its symmetric circle grid
    // (circlesPerRow x circlesPerColumn, the mat's width and height in inches between the outer
    // circle centres), fits the lens (radial distortion, principal point at the centre) and writes
    // calibrationDataFileName with camera_matrix, distortion_coefficients, deskew_matrix (the
    // undistorted photo onto the table at desiredPixelsPerInch, rows level, covering the whole photo),
    // deskewed_image_size and affine_transform (deskewed pixels to table inches: the location markers
    // 0 to 3 onto tableLocations, top left, bottom left, top right, bottom right, when those are
    // given; otherwise the plain 1/ppi scale). invertImage is set for a dark mat with light circles.
    // deviceIndex only names the device of a multi-device calibration.
    int CalibrateCamera(int circlesPerRow, int circlesPerColumn, double calibrationMatWidth, double calibrationMatHeight,
        bool invertImage, const char* calibrationImageFileName, const char* calibrationDataFileName,
        double desiredPixelsPerInch, int deviceIndex, double* tableLocations)
    {
        if (circlesPerRow <= 0 || circlesPerColumn <= 0)
            return NegativeCirclesPerRowOrColumn;
        const OpenCv& cv = LoadOpenCv();
        if (!cv.loaded || calibrationImageFileName == nullptr || calibrationDataFileName == nullptr)
            return ReadError;
        if (circlesPerRow < 2 || circlesPerColumn < 2 || calibrationMatWidth <= 0 || calibrationMatHeight <= 0 || desiredPixelsPerInch <= 0)
            return CalculationError;
        const int ImreadGrayscale = 0;
        Mat image(cv), circleImage(cv);
        Size size = {};
        if (cv.imread(calibrationImageFileName, ImreadGrayscale, &image.ptr) != 0 || image.Empty() || cv.matSize(image.ptr, &size) != 0)
            return ReadError;

        // The circles are looked for dark on light.
        if (!circleImage.Create())
            return CalculationError;
        {
            InputArray source(cv, image);
            OutputArray destination(cv, circleImage);
            if (invertImage ? cv.bitwiseNot(source.ptr, destination.ptr, nullptr) != 0 : cv.bitwiseOr(source.ptr, source.ptr, destination.ptr, nullptr) != 0)
                return CalculationError;
        }
        const int SymmetricGrid = 1;
        const int count = circlesPerRow * circlesPerColumn;
        Mat centres(cv);
        int found = 0;
        if (!centres.Create())
            return CalculationError;
        {
            InputArray source(cv, circleImage);
            OutputArray destination(cv, centres);
            if (cv.findCirclesGrid(source.ptr, Size{ circlesPerRow, circlesPerColumn }, destination.ptr, SymmetricGrid, nullptr, &found) != 0 || found == 0)
                return NoCircles;
        }

        // Rows run left to right and follow each other top to bottom, so the deskew keeps the
        // photo's orientation.
        const Point2f* grid = centres.Data<Point2f>();
        bool mirrorRows = grid[0].x > grid[circlesPerRow - 1].x;
        bool mirrorColumns = grid[0].y > grid[(circlesPerColumn - 1) * circlesPerRow].y;
        std::vector<Point2f> imagePoints, tablePoints;
        std::vector<float> matPoints;
        const double spacingX = calibrationMatWidth / (circlesPerRow - 1), spacingY = calibrationMatHeight / (circlesPerColumn - 1);
        for (int row = 0; row < circlesPerColumn; row++)
        {
            for (int column = 0; column < circlesPerRow; column++)
            {
                int sourceRow = mirrorColumns ? circlesPerColumn - 1 - row : row;
                int sourceColumn = mirrorRows ? circlesPerRow - 1 - column : column;
                imagePoints.push_back(grid[sourceRow * circlesPerRow + sourceColumn]);
                matPoints.insert(matPoints.end(), { float(column * spacingX), float(row * spacingY), 0.f });
                tablePoints.push_back(Point2f{ float(column * spacingX * desiredPixelsPerInch), float(row * spacingY * desiredPixelsPerInch) });
            }
        }

        // One view of a flat mat: focal length, radial distortion k1 and k2 and the pose are fitted;
        // square pixels, the principal point in the middle and no tangential distortion are assumed.
        double focalLength = std::max(size.width, size.height);
        Mat objectMat(cv), imageMat(cv), cameraMatrix(cv), distortion(cv);
        if (!MakeMat(objectMat, count, 1, Cv32FC3, matPoints)
            || !MakeMat(imageMat, count, 1, Cv32FC2, imagePoints)
            || !MakeMat(cameraMatrix, 3, 3, Cv64FC1, std::vector<double>{ focalLength, 0, (size.width - 1) / 2.0, 0, focalLength, (size.height - 1) / 2.0, 0, 0, 1 })
            || !MakeMat(distortion, 5, 1, Cv64FC1, std::vector<double>(5, 0.0)))
            return CalculationError;
        {
            const int UseIntrinsicGuess = 1, FixAspectRatio = 2, FixPrincipalPoint = 4, ZeroTangentDist = 8, FixK3 = 128;
            const int CountAndEpsilon = 3;
            Vector rotations(cv.matsNew, cv.matsDelete), translations(cv.matsNew, cv.matsDelete);
            OutputArray camera(cv, cameraMatrix), coefficients(cv, distortion);
            void* objects[] = { objectMat.ptr };
            void* images[] = { imageMat.ptr };
            double error = 0;
            if (cv.calibrateCamera(objects, 1, images, 1, size, camera.ptr, coefficients.ptr, rotations.ptr, translations.ptr,
                    UseIntrinsicGuess | FixAspectRatio | FixPrincipalPoint | ZeroTangentDist | FixK3,
                    TermCriteria{ CountAndEpsilon, 100, 1e-12 }, &error) != 0 || !std::isfinite(error))
                return CalculationError;
        }

        // The deskew takes the undistorted circle centres onto their places on the table.
        Mat undistorted(cv), tableMat(cv), homography(cv);
        if (!undistorted.Create() || !MakeMat(tableMat, count, 1, Cv32FC2, tablePoints))
            return CalculationError;
        {
            InputArray source(cv, imageMat), camera(cv, cameraMatrix), coefficients(cv, distortion);
            OutputArray destination(cv, undistorted);
            if (cv.undistortPoints(source.ptr, destination.ptr, camera.ptr, coefficients.ptr, nullptr, camera.ptr) != 0)
                return CalculationError;
        }
        {
            InputArray source(cv, undistorted), destination(cv, tableMat);
            if (cv.findHomography(source.ptr, destination.ptr, 0, 3, nullptr, 2000, 0.995, &homography.ptr) != 0 || homography.Empty())
                return CalculationError;
        }

        // Moved so that the whole photo lands in the deskewed image.
        Mat photoCorners(cv), tableCorners(cv);
        if (!MakeMat(photoCorners, 4, 1, Cv64FC2, std::vector<double>{ 0, 0, double(size.width), 0, double(size.width), double(size.height), 0, double(size.height) })
            || !tableCorners.Create())
            return CalculationError;
        {
            InputArray source(cv, photoCorners), matrix(cv, homography);
            OutputArray destination(cv, tableCorners);
            if (cv.perspectiveTransform(source.ptr, destination.ptr, matrix.ptr) != 0)
                return CalculationError;
        }
        const double* corners = tableCorners.Data<double>();
        double left = std::min({ corners[0], corners[2], corners[4], corners[6] }), right = std::max({ corners[0], corners[2], corners[4], corners[6] });
        double top = std::min({ corners[1], corners[3], corners[5], corners[7] }), bottom = std::max({ corners[1], corners[3], corners[5], corners[7] });
        const double LargestSide = 20000;
        if (!std::isfinite(right - left) || !std::isfinite(bottom - top) || right - left > LargestSide || bottom - top > LargestSide)
            return CalculationError;
        double* deskew = homography.Data<double>();
        for (int column = 0; column < 3; column++)
        {
            deskew[column] -= left * deskew[6 + column];
            deskew[3 + column] -= top * deskew[6 + column];
        }
        Size deskewedSize = { int(std::ceil(right - left)), int(std::ceil(bottom - top)) };

        Mat affine(cv);
        if (tableLocations == nullptr)
        {
            if (!MakeMat(affine, 2, 3, Cv64FC1, std::vector<double>{ 1 / desiredPixelsPerInch, 0, 0, 0, 1 / desiredPixelsPerInch, 0 }))
                return CalculationError;
        }
        else
        {
            std::vector<Point2f> markers, table;
            if (!FindLocationMarkers(cv, image, markers))
                return NoLocationMarkersFound;
            for (int i = 0; i < 4; i++)
                table.push_back(Point2f{ float(tableLocations[2 * i]), float(tableLocations[2 * i + 1]) });
            Mat markerMat(cv), undistortedMarkers(cv), deskewedMarkers(cv), locations(cv);
            if (!MakeMat(markerMat, 4, 1, Cv32FC2, markers) || !MakeMat(locations, 4, 1, Cv32FC2, table)
                || !undistortedMarkers.Create() || !deskewedMarkers.Create())
                return CalculationError;
            {
                InputArray source(cv, markerMat), camera(cv, cameraMatrix), coefficients(cv, distortion);
                OutputArray destination(cv, undistortedMarkers);
                InputArray undistortedSource(cv, undistortedMarkers), matrix(cv, homography);
                OutputArray deskewedDestination(cv, deskewedMarkers);
                if (cv.undistortPoints(source.ptr, destination.ptr, camera.ptr, coefficients.ptr, nullptr, camera.ptr) != 0
                    || cv.perspectiveTransform(undistortedSource.ptr, deskewedDestination.ptr, matrix.ptr) != 0)
                    return CalculationError;
            }
            const int LeastMedian = 4;
            InputArray from(cv, deskewedMarkers), to(cv, locations);
            if (cv.estimateAffine(from.ptr, to.ptr, nullptr, LeastMedian, 3, 2000, 0.99, 10, &affine.ptr) != 0 || affine.Empty())
                return CalculationError;
        }

        {
            const int Write = 1;
            FileStorage calibration(cv, calibrationDataFileName, Write);
            if (!calibration.IsOpened()
                || cv.storageWriteMat(calibration.ptr, "camera_matrix", cameraMatrix.ptr) != 0
                || cv.storageWriteMat(calibration.ptr, "distortion_coefficients", distortion.ptr) != 0
                || cv.storageWriteMat(calibration.ptr, "deskew_matrix", homography.ptr) != 0
                || cv.storageShiftString(calibration.ptr, "deskewed_image_size") != 0
                || cv.storageShiftSize(calibration.ptr, deskewedSize) != 0
                || cv.storageWriteMat(calibration.ptr, "affine_transform", affine.ptr) != 0)
                return WriteError;
        }
        FILE* written = std::fopen(calibrationDataFileName, "r");
        if (written == nullptr)
            return WriteError;
        std::fclose(written);
        return Success;
    }
}

namespace
{
    struct Notch { double x, y, depth, width; };
    struct Outline { std::vector<Point> points; std::vector<Notch> notches; };

    // An outline as the engine hands it on: notches of about notchWidth x notchDepth pixels (when
    // both are positive) cut out and recorded, the rest approximated within a pixel, then no two
    // points closer than minPointDistance pixels.
    Outline Simplify(const OpenCv& cv, const std::vector<Point>& contour, double notchWidth, double notchDepth, double minPointDistance)
    {
        Outline outline;
        std::vector<bool> kept(contour.size(), true);
        Vector hull(cv.intsNew, cv.intsDelete), defects(cv.vec4iNew, cv.vec4iDelete);
        if (notchWidth > 0 && notchDepth > 0 && contour.size() > 3
            && cv.convexHull(contour.data(), int(contour.size()), hull.ptr, 0) == 0
            && cv.convexityDefects(contour.data(), int(contour.size()), static_cast<const int*>(cv.intsPointer(hull.ptr)), int(cv.intsSize(hull.ptr)), defects.ptr) == 0)
        {
            // A dent between two hull points is a notch when it is about as deep as a notch and its
            // mouth, where the outline leaves the hull's edge, about as wide.
            // A piece without dents has no defects, and the runtime's pointer to none would throw.
            const size_t defectCount = cv.vec4iSize(defects.ptr), n = contour.size();
            const Vec4i* found = defectCount > 0 ? static_cast<const Vec4i*>(cv.vec4iPointer(defects.ptr)) : nullptr;
            for (size_t i = 0; i < defectCount; i++)
            {
                const Point& start = contour[found[i].v[0]];
                const Point& end = contour[found[i].v[1]];
                const Point& deepest = contour[found[i].v[2]];
                double depth = found[i].v[3] / 256.0, edge = Distance(start.x, start.y, end.x, end.y);
                if (depth < notchDepth / 2 || depth > notchDepth * 1.5 || edge <= 0)
                    continue;
                auto offEdge = [&](size_t index)
                {
                    return std::fabs(double(end.x - start.x) * (contour[index].y - start.y) - double(end.y - start.y) * (contour[index].x - start.x)) / edge > 1.5;
                };
                size_t first = found[i].v[2], last = found[i].v[2];
                while (int(first) != found[i].v[0] && offEdge(first))
                    first = (first + n - 1) % n;
                while (int(last) != found[i].v[1] && offEdge(last))
                    last = (last + 1) % n;
                double width = Distance(contour[first].x, contour[first].y, contour[last].x, contour[last].y);
                if (width > notchWidth * 1.5)
                    continue;
                for (size_t index = (first + 1) % n; index != last; index = (index + 1) % n)
                    kept[index] = false;
                // The notch stands where its deepest point meets the edge that closes it.
                double along = ((deepest.x - start.x) * double(end.x - start.x) + (deepest.y - start.y) * double(end.y - start.y)) / (edge * edge);
                outline.notches.push_back(Notch{ start.x + along * (end.x - start.x), start.y + along * (end.y - start.y), depth, width });
            }
        }
        std::vector<Point> rest;
        for (size_t i = 0; i < contour.size(); i++)
            if (kept[i])
                rest.push_back(contour[i]);

        Vector approximated(cv.pointsNew, cv.pointsDelete);
        if (rest.size() < 3 || cv.approxPolyDP(rest.data(), int(rest.size()), approximated.ptr, 1.0, 1) != 0)
            return Outline();
        for (const Point& point : ReadPoints(cv, approximated))
        {
            const Point* last = outline.points.empty() ? nullptr : &outline.points.back();
            if (last == nullptr || Distance(last->x, last->y, point.x, point.y) >= minPointDistance)
                outline.points.push_back(point);
        }
        while (outline.points.size() > 2
            && Distance(outline.points.back().x, outline.points.back().y, outline.points[0].x, outline.points[0].y) < minPointDistance)
            outline.points.pop_back();
        if (outline.points.size() < 3)
            return Outline();
        return outline;
    }

    // The outline as a closed poly of the pattern on the cut layer, in inches from the centre (y
    // up), with each notch at its distance along the poly.
    void WritePoly(FILE* file, const Outline& outline, double centreX, double centreY, double pixelsPerInch)
    {
        std::vector<Point> points(outline.points);
        points.push_back(points[0]);
        std::fprintf(file, "    <poly>\n      <e pt=\"cut\" closed=\"t\">\n");
        for (const Notch& notch : outline.notches)
        {
            double travelled = 0, best = INFINITY, distance = 0;
            for (size_t i = 0; i + 1 < points.size(); i++)
            {
                double x0 = points[i].x, y0 = points[i].y, length = Distance(x0, y0, points[i + 1].x, points[i + 1].y);
                double along = length > 0 ? std::max(0.0, std::min(1.0, ((notch.x - x0) * (points[i + 1].x - x0) + (notch.y - y0) * (points[i + 1].y - y0)) / (length * length))) : 0;
                double away = Distance(notch.x, notch.y, x0 + along * (points[i + 1].x - x0), y0 + along * (points[i + 1].y - y0));
                if (away < best)
                {
                    best = away;
                    distance = travelled + along * length;
                }
                travelled += length;
            }
            std::fprintf(file, "        <notch pt=\"cut\"><s n=\"dist\" d=\"%s\"/><s n=\"depth\" d=\"%s\"/><s n=\"width\" d=\"%s\"/></notch>\n",
                Number(distance / pixelsPerInch).c_str(), Number(notch.depth / pixelsPerInch).c_str(), Number(notch.width / pixelsPerInch).c_str());
        }
        std::fprintf(file, "      </e>\n      <va d=\"");
        for (size_t i = 0; i < points.size(); i++)
            std::fprintf(file, "%s%s,%s", i == 0 ? "" : " ", Number((points[i].x - centreX) / pixelsPerInch).c_str(),
                Number((centreY - points[i].y) / pixelsPerInch).c_str());
        std::fprintf(file, "\"/>\n    </poly>\n");
    }
}

extern "C"
{
    // Finds the outlines of the pieces in the deskewed photo jpgPath (pixelsPerInch) and writes, in
    // outputFolder, outputFileName_N.psxml for the N-th pattern mark whose piece was found (every
    // piece, numbered in turn, when no pattern marks are given), center.xml (the resolution, then per
    // pattern mark the centre of its piece, or the mark where none was found, in inches from the
    // photo's lower left corner) and preview.png (the photo with the outlines). A piece is what
    // differs from the table colour, sampled at the table mark (backgroundPosX/Y, -1 for none: then
    // Otsu's threshold against the photo's border), by more than 110 - 2 x sensitivity grey levels;
    // its outline is the outer contour around the mark, holes are the inner contours around hole
    // marks, pieces and holes spanning less than minFeatureLen are ignored. Marks are in photo
    // pixels; lengths in inches; notchWidth/notchHeight -1 turns notch finding off. Returns 1 for
    // invalid arguments, 2 when the photo cannot be read, 8 when an output cannot be written.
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
        Mat image(cv), gray(cv), pieces(cv);
        Size size = {};
        if (!cv.loaded || cv.imread(jpgPath, ImreadColor, &image.ptr) != 0 || image.Empty() || cv.matSize(image.ptr, &size) != 0)
            return FileReadError;

        const int BgrToGray = 6, Binary = 0, BinaryInverted = 1, Otsu = 8;
        if (!gray.Create() || !pieces.Create())
            return FileReadError;
        {
            InputArray source(cv, image);
            OutputArray destination(cv, gray);
            if (cv.cvtColor(source.ptr, destination.ptr, BgrToGray, 0) != 0)
                return FileReadError;
        }
        const unsigned char* grey = gray.Data<unsigned char>();
        double threshold = 0;
        InputArray grayInput(cv, gray);
        OutputArray piecesOutput(cv, pieces);
        if (backgroundPosX >= 0 && backgroundPosY >= 0 && backgroundPosX < size.width && backgroundPosY < size.height)
        {
            // Both darker and lighter than the table count as piece.
            double table = 0;
            int samples = 0;
            for (int y = std::max(0, int(backgroundPosY) - 7); y <= std::min(size.height - 1, int(backgroundPosY) + 7); y++)
                for (int x = std::max(0, int(backgroundPosX) - 7); x <= std::min(size.width - 1, int(backgroundPosX) + 7); x++, samples++)
                    table += grey[y * size.width + x];
            table /= samples;
            double contrast = std::max(1, 110 - 2 * sensitivity);
            Mat lighter(cv);
            if (!lighter.Create())
                return FileReadError;
            OutputArray lighterOutput(cv, lighter);
            InputArray piecesInput(cv, pieces), lighterInput(cv, lighter);
            if (cv.threshold(grayInput.ptr, piecesOutput.ptr, table - contrast, 255, BinaryInverted, &threshold) != 0
                || cv.threshold(grayInput.ptr, lighterOutput.ptr, table + contrast, 255, Binary, &threshold) != 0
                || cv.bitwiseOr(piecesInput.ptr, lighterInput.ptr, piecesOutput.ptr, nullptr) != 0)
                return FileReadError;
        }
        else
        {
            double border = 0;
            for (int x = 0; x < size.width; x++)
                border += grey[x] + grey[(size.height - 1) * size.width + x];
            border /= 2.0 * size.width;
            if (cv.threshold(grayInput.ptr, piecesOutput.ptr, 0, 255, BinaryInverted | Otsu, &threshold) != 0)
                return FileReadError;
            if (border < threshold && cv.threshold(grayInput.ptr, piecesOutput.ptr, 0, 255, Binary | Otsu, &threshold) != 0)
                return FileReadError;
        }

        const int TwoLevels = 2, SimpleChains = 2;
        Vector contourVector(cv.contoursNew, cv.contoursDelete), hierarchyVector(cv.vec4iNew, cv.vec4iDelete);
        {
            InputArray source(cv, pieces);
            if (cv.findContours(source.ptr, contourVector.ptr, hierarchyVector.ptr, TwoLevels, SimpleChains, Point{ 0, 0 }) != 0)
                return FileReadError;
        }
        size_t contourCount = cv.contoursSize(contourVector.ptr);
        std::vector<size_t> sizes(contourCount);
        std::vector<std::vector<Point>> contours(contourCount);
        std::vector<void*> targets(contourCount);
        if (contourCount > 0)
            cv.contoursSizes(contourVector.ptr, sizes.data());
        for (size_t i = 0; i < contourCount; i++)
        {
            contours[i].resize(sizes[i]);
            targets[i] = contours[i].data();
        }
        if (contourCount > 0)
            cv.contoursCopy(contourVector.ptr, targets.data());
        // An empty photo has no contours, and then no hierarchy to point at.
        const Vec4i* hierarchy = contourCount > 0 ? static_cast<const Vec4i*>(cv.vec4iPointer(hierarchyVector.ptr)) : nullptr;

        const double minimumSpan = minFeatureLen * pixelsPerInch;
        auto isLarge = [&](size_t index)
        {
            int left = size.width, right = 0, top = size.height, bottom = 0;
            for (const Point& point : contours[index])
            {
                left = std::min(left, point.x); right = std::max(right, point.x);
                top = std::min(top, point.y); bottom = std::max(bottom, point.y);
            }
            return std::max(right - left, bottom - top) >= minimumSpan;
        };
        auto contains = [&](size_t index, double x, double y)
        {
            double inside = -1;
            return cv.pointPolygonTest(contours[index].data(), int(contours[index].size()), Point2f{ float(x), float(y) }, 0, &inside) == 0 && inside > 0;
        };

        // The piece contour of each pattern (by pattern number, -1 where none was found).
        std::vector<int> pieceOf;
        for (int mark = 0; mark < patternCount; mark++)
        {
            int piece = -1;
            for (size_t i = 0; i < contourCount && piece < 0; i++)
                if (hierarchy[i].v[3] < 0 && contains(i, patternCoords[2 * mark], patternCoords[2 * mark + 1]) && isLarge(i)
                    && std::find(pieceOf.begin(), pieceOf.end(), int(i)) == pieceOf.end())
                    piece = int(i);
            pieceOf.push_back(piece);
        }
        if (patternCount == 0)
            for (size_t i = 0; i < contourCount; i++)
                if (hierarchy[i].v[3] < 0 && isLarge(i))
                    pieceOf.push_back(int(i));

        double notchWidthPixels = notchWidth * pixelsPerInch, notchDepthPixels = notchHeight * pixelsPerInch;
        double minPointDistance = std::max(0.0, minPointDist * pixelsPerInch);
        std::string folder(outputFolder);
        while (!folder.empty() && (folder.back() == '\\' || folder.back() == '/'))
            folder.pop_back();
        std::vector<std::vector<Point>> drawn;
        FILE* center = std::fopen((folder + "/center.xml").c_str(), "w");
        if (center == nullptr)
            return FileWriteError;
        std::fprintf(center, "<center>\n  <ppi>%s</ppi>\n", Number(pixelsPerInch).c_str());
        bool writeFailed = false;
        for (size_t number = 0; number < pieceOf.size(); number++)
        {
            double centreX = patternCount > 0 ? patternCoords[2 * number] : 0, centreY = patternCount > 0 ? patternCoords[2 * number + 1] : 0;
            Outline outline = pieceOf[number] < 0 ? Outline() : Simplify(cv, contours[pieceOf[number]], notchWidthPixels, notchDepthPixels, minPointDistance);
            if (!outline.points.empty())
            {
                auto horizontal = std::minmax_element(outline.points.begin(), outline.points.end(), [](const Point& a, const Point& b) { return a.x < b.x; });
                auto vertical = std::minmax_element(outline.points.begin(), outline.points.end(), [](const Point& a, const Point& b) { return a.y < b.y; });
                centreX = (horizontal.first->x + horizontal.second->x) / 2.0;
                centreY = (vertical.first->y + vertical.second->y) / 2.0;

                std::vector<Outline> holes;
                for (int mark = 0; mark < holeCount; mark++)
                    for (size_t i = 0; i < contourCount; i++)
                        if (hierarchy[i].v[3] == pieceOf[number] && contains(i, holeCoords[2 * mark], holeCoords[2 * mark + 1]) && isLarge(i))
                        {
                            Outline hole = Simplify(cv, contours[i], -1, -1, minPointDistance);
                            if (!hole.points.empty())
                                holes.push_back(hole);
                        }

                FILE* file = std::fopen((folder + "/" + outputFileName + "_" + std::to_string(number + 1) + ".psxml").c_str(), "w");
                if (file == nullptr)
                {
                    writeFailed = true;
                    break;
                }
                std::fprintf(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<project version=\"1.0\" xmlns=\"http://quaneren.biz/psxml\">\n"
                    "  <pattern n=\"p1\">\n    <attrib><perim/></attrib>\n");
                WritePoly(file, outline, centreX, centreY, pixelsPerInch);
                drawn.push_back(outline.points);
                for (const Outline& hole : holes)
                {
                    WritePoly(file, hole, centreX, centreY, pixelsPerInch);
                    drawn.push_back(hole.points);
                }
                std::fprintf(file, "  </pattern>\n</project>\n");
                writeFailed = std::fclose(file) != 0;
            }
            std::fprintf(center, "  <pattern>\n    <x>%s</x>\n    <y>%s</y>\n  </pattern>\n",
                Number(centreX / pixelsPerInch).c_str(), Number((size.height - centreY) / pixelsPerInch).c_str());
        }
        std::fprintf(center, "</center>\n");
        if (std::fclose(center) != 0 || writeFailed)
            return FileWriteError;

        // The preview: the photo with the outlines, at most 800 pixels wide.
        std::vector<const Point*> lines;
        std::vector<int> lengths;
        for (const std::vector<Point>& points : drawn)
        {
            lines.push_back(points.data());
            lengths.push_back(int(points.size()));
        }
        const int AntiAliased = 16, InterArea = 3;
        if (!lines.empty() && cv.polylines(image.ptr, lines.data(), lengths.data(), int(lines.size()), 1,
                Scalar{ 0, 160, 0, 0 }, std::max(2, size.width / 300), AntiAliased, 0) != 0)
            return FileWriteError;
        double scale = std::min(1.0, 800.0 / size.width);
        Mat preview(cv);
        int written = 0;
        if (!preview.Create())
            return FileWriteError;
        {
            InputArray source(cv, image);
            OutputArray destination(cv, preview);
            if (cv.resize(source.ptr, destination.ptr, Size{ std::max(1, int(size.width * scale)), std::max(1, int(size.height * scale)) }, 0, 0, InterArea) != 0)
                return FileWriteError;
        }
        if (cv.imwrite((folder + "/preview.png").c_str(), preview.ptr, nullptr, 0, &written) != 0 || written == 0)
            return FileWriteError;
        return Success;
    }
}
