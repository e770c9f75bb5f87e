"??2@YAPAXI@Z" = msvcrt_new;
"??3@YAXPAX@Z" = msvcrt_delete;
